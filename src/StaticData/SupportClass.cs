/*
 * Support cast classes; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum SupportClass
	{
		None,
		TargetCast
	}
}
