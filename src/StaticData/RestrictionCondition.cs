/*
 * Restriction conditions; None is 0, so an unset field means None.
 */
namespace StaticData
{
	public enum RestrictionCondition
	{
		None,
		GreaterThan,
		LessThan
	}
}
