/*
 * Unit kinds in static data; None is 0, the unset default.
 */
namespace StaticData
{
	public enum UnitType
	{
		None,
		Hero,
		Standart,
		Infantry,
		Range,
		Tank,
		Fighter,
		DamageDealer
	}
}
