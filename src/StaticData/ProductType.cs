/*
 * Product kinds of a building row; BuildingModel.FromJson falls back to None.
 */
namespace StaticData
{
	public enum ProductType
	{
		None,
		Wood,
		Stone,
		Gold
	}
}
