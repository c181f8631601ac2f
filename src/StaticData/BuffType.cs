/*
 * Buff kinds in static data; None is 0, the unset default.
 */
namespace StaticData
{
	public enum BuffType
	{
		None,
		Aura,
		Bleed,
		Curse,
		Heal,
		HeroTarget,
		Immune,
		Poison,
		Stun,
		Throw,
		Vampirism
	}
}
