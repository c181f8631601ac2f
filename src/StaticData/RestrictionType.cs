/*
 * Restriction kinds; NeedInn is 0, so it is the unset default.
 */
namespace StaticData
{
	public enum RestrictionType
	{
		NeedInn,
		NeedVooDoo
	}
}
