/*
 * NONE and Null alias None, so Sword is 1 and Arrow 2.
 */
namespace StaticData
{
	public enum WeaponType
	{
		None,
		NONE = None,
		Null = None,
		Sword,
		Arrow
	}
}
