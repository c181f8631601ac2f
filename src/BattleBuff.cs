/*
 * Holds one battle buff's settings and derives per-use values from them. Damage rolls and burst
 * delays are drawn through Helper.SyncRand, and SetApplyDelay pushes back both the start and the
 * expiry of the buff by the same amount.
 */
using UnityEngine;

public class BattleBuff
{
	public int Stuck;

	public float LifeTime;

	public StaticData.BuffType Type;

	public StaticData.BuffStat Stat;

	public float Value;

	public StaticData.AbilityClass TargetType;

	public float BurstDelayMin;

	public float BurstDelayMax;

	public float Damage;

	public float Heal;

	public int DamageRandom;

	public StaticData.DamageType DamageType;

	public float DamageDelay;

	public bool IsDamageDeal;

	public int AoeDamage;

	public float AoeRadius;

	public StaticData.UnitType AuraUnitType;

	public StaticData.TargetType AuraTargetType;

	public IBattleAction Source;

	public UnitController Attacker;

	public Vector3 ForceDir = Vector3.zero;

	public float ApplyDelay = -1f;

	/// <summary>
	/// Copies the settings into a new Curse buff lasting 999 seconds; ForceDir, Attacker,
	/// IsDamageDeal and both aura types are not copied.
	/// </summary>
	public BattleBuff CreateAuraBuf()
	{
		return new BattleBuff
		{
			Stuck = Stuck,
			LifeTime = 999f,
			Type = StaticData.BuffType.Curse,
			Stat = Stat,
			Value = Value,
			TargetType = TargetType,
			BurstDelayMin = BurstDelayMin,
			BurstDelayMax = BurstDelayMax,
			Damage = Damage,
			Heal = Heal,
			DamageRandom = DamageRandom,
			DamageType = DamageType,
			DamageDelay = DamageDelay,
			AoeDamage = AoeDamage,
			AoeRadius = AoeRadius,
			ApplyDelay = ApplyDelay,
			Source = Source
		};
	}

	public void InitDamageDelay()
	{
		DamageDelay += Helper.SyncRand(BurstDelayMin, BurstDelayMax);
	}

	public int GetDamage()
	{
		// The cast truncates, so Damage 10.7 gives 10 before any random spread is added.
		int damage = (int)Damage;
		if (DamageRandom > 0)
		{
			damage += Helper.SyncRand(-DamageRandom, DamageRandom + 1);
		}
		return damage;
	}

	public int GetAoeDamage()
	{
		int damage = AoeDamage;
		if (DamageRandom > 0)
		{
			damage += Helper.SyncRand(-DamageRandom, DamageRandom + 1);
		}
		return damage;
	}

	public void SetApplyDelay(float delay)
	{
		ApplyDelay = delay;
		// The active span stays the same: LifeTime 5 with delay 2 becomes 7. With the default -1
		// from BuffList.AddBuff, LifeTime shrinks by one second.
		LifeTime += ApplyDelay;
	}
}
