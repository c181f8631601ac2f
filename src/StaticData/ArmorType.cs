/*
 * Armor kinds; None, 0, is the only value defined here.
 */
namespace StaticData
{
	public enum ArmorType
	{
		None
	}
}
