/*
 * Equipment slot kinds; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum EquipType
	{
		None,
		MainHand,
		OffHand,
		Armor
	}
}
