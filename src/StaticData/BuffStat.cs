/*
 * Buff stat kinds; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum BuffStat
	{
		None,
		HP,
		Armor,
		Damage,
		AbilityDamage,
		AttackSpeed,
		CritChance,
		Speed,
		Heal,
		Stun,
		Throw,
		Targeting
	}
}
