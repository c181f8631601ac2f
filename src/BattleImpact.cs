/*
 * Plain data record for one attack: direct damage and heal, a three-slot buff array, an area
 * effect with shape, delay and target count, and the attacker.
 */
using UnityEngine;

public class BattleImpact
{
	public BattleBuff[] Buffs = new BattleBuff[3];

	public int Damage;

	public StaticData.DamageType DamgeType;

	public string AnimClip;

	public int Heal;

	public float AbilLifeTime;

	public int AoeDamage;

	public int AoeDamageRandom;

	public float AoeRadius;

	public float AoeAngle;

	public Vector3 AoeCenter;

	public StaticData.TelegraphType AoeTelegraphType;

	public float AoeDelay;

	public int AoeCountTargets;

	public int AoeDoesDamage;

	public int AoeDoesHeal;

	public bool UseNearestTarget;

	public string FxName;

	public UnitController Attacker;
}
