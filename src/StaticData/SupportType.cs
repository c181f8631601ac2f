/*
 * Support kinds; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum SupportType
	{
		None,
		Cannon,
		Harpun,
		Magic
	}
}
