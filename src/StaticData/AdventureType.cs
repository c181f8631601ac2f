/*
 * Adventure kinds; AdventureModel.FromJson reads Type with None as its fallback.
 */
namespace StaticData
{
	public enum AdventureType
	{
		None,
		Boss
	}
}
