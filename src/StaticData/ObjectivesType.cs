/*
 * Objective kinds; ObjectivesModel.FromJson reads Type with None as its fallback.
 */
namespace StaticData
{
	public enum ObjectivesType
	{
		None,
		Kill
	}
}
