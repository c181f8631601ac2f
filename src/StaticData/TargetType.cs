/*
 * Target sides; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum TargetType
	{
		None,
		Enemy,
		Friend
	}
}
