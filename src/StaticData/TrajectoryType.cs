/*
 * Trajectory kinds; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum TrajectoryType
	{
		None,
		Direct,
		Indirect
	}
}
