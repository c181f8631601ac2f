/*
 * Ability kinds in static data; None is 0, the unset default.
 */
namespace StaticData
{
	public enum AbilityType
	{
		None,
		Active,
		Attack,
		Defence,
		Dead,
		Start
	}
}
