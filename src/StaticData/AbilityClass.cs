/*
 * Ability cast classes; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum AbilityClass
	{
		None,
		SelfCast,
		TargetCast,
		CurrentTargetCast,
		AreaCast
	}
}
