using StaticData;
using utils;

namespace StaticData
{
	/// <summary>
	/// One ability row from the static data tables.
	/// </summary>
	public class AbilityModel
	{
		public int ID;

		public int Level;

		public string Title;

		public string Description;

		public string Animation;

		public string Icon;

		public AbilityClass Class;

		public TargetType TargetType;

		public AbilityType AbilityType;

		public string FxType;

		public BuffType BuffType;

		public BuffStat RestrictionStat;

		public RestrictionCondition RestrictionCond;

		public float RestrictionVal;

		/// <summary>
		/// BuffStat1..3 pair with BuffValue1..3 by number. A stat left at None still carries its
		/// value field, which defaults to 0.
		/// </summary>
		public BuffStat BuffStat1;

		public float BuffValue1;

		public BuffStat BuffStat2;

		public float BuffValue2;

		public BuffStat BuffStat3;

		public float BuffValue3;

		public float PassiveChance;

		public int Stuck;

		public float LifeTime;

		public int Cooldown;

		public float BurstFrequency;

		public float RangeMin;

		public float RangeMax;

		public float BurstDelayMin;

		public float BurstDelayMax;

		public TrajectoryType Trajectory;

		public int BurstSize1;

		public int BurstSize2;

		public float BulletSpeed;

		public BulletType BulletType;

		public int Dispersion;

		public TelegraphType Telegraph;

		public float TelegraphAngle;

		public float TelegraphSize;

		public string TelegraphPrefab;

		public float Damage;

		public int DamageRandom;

		public DamageType DamageType;

		public float Heal;

		public float AoeRange;

		public float AoeDamage;

		public UnitType AuraUnitType;

		public int BattleSlot;

		public int Targeting;

		public int Avatar;

		public AbilityModel()
		{
		}

		/// <summary>
		/// A null node gives null, not an empty model. Callers must check for it.
		/// </summary>
		public static AbilityModel FromJson(JSONNode data)
		{
			AbilityModel abilityModel;
			if (data != null)
			{
				AbilityModel abilityModel1 = new AbilityModel();
				abilityModel1.ID = data.GetInt("ID", 0);
				// Enum columns fall back to their None member when the key is absent.
				abilityModel1.Class = data.GetEnum<AbilityClass>("Class", AbilityClass.None);
				abilityModel1.TargetType = data.GetEnum<TargetType>("TargetType", StaticData.TargetType.None);
				abilityModel1.AbilityType = data.GetEnum<AbilityType>("AbilityType", StaticData.AbilityType.None);
				abilityModel1.BuffType = data.GetEnum<BuffType>("BuffType", StaticData.BuffType.None);
				abilityModel1.RestrictionStat = data.GetEnum<BuffStat>("RestrictionStat", BuffStat.None);
				abilityModel1.RestrictionCond = data.GetEnum<RestrictionCondition>("RestrictionCond", RestrictionCondition.None);
				abilityModel1.BuffStat1 = data.GetEnum<BuffStat>("BuffStat1", BuffStat.None);
				abilityModel1.BuffStat2 = data.GetEnum<BuffStat>("BuffStat2", BuffStat.None);
				abilityModel1.BuffStat3 = data.GetEnum<BuffStat>("BuffStat3", BuffStat.None);
				abilityModel1.Trajectory = data.GetEnum<TrajectoryType>("Trajectory", TrajectoryType.None);
				abilityModel1.BulletType = data.GetEnum<BulletType>("BulletType", StaticData.BulletType.None);
				abilityModel1.Telegraph = data.GetEnum<TelegraphType>("Telegraph", TelegraphType.None);
				abilityModel1.DamageType = data.GetEnum<DamageType>("DamageType", StaticData.DamageType.None);
				abilityModel1.AuraUnitType = data.GetEnum<UnitType>("AuraUnitType", UnitType.None);
				// Text columns fall back to an empty string, never null.
				abilityModel1.FxType = data.GetKey("FxType", string.Empty);
				abilityModel1.Title = data.GetKey("Title", string.Empty);
				abilityModel1.Description = data.GetKey("Description", string.Empty);
				abilityModel1.Animation = data.GetKey("Animation", string.Empty);
				abilityModel1.Icon = data.GetKey("Icon", string.Empty);
				abilityModel1.TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty);
				// Numeric columns fall back to 0, so an ability with no Cooldown or LifeTime
				// column reads as 0 for both.
				abilityModel1.Level = data.GetInt("Level", 0);
				abilityModel1.Stuck = data.GetInt("Stuck", 0);
				abilityModel1.Cooldown = data.GetInt("Cooldown", 0);
				abilityModel1.BurstSize1 = data.GetInt("BurstSize1", 0);
				abilityModel1.BurstSize2 = data.GetInt("BurstSize2", 0);
				abilityModel1.Dispersion = data.GetInt("Dispersion", 0);
				abilityModel1.DamageRandom = data.GetInt("DamageRandom", 0);
				abilityModel1.BattleSlot = data.GetInt("BattleSlot", 0);
				abilityModel1.Targeting = data.GetInt("Targeting", 0);
				abilityModel1.Avatar = data.GetInt("Avatar", 0);
				abilityModel1.RestrictionVal = data.GetFloat("RestrictionVal", 0f);
				abilityModel1.BuffValue1 = data.GetFloat("BuffValue1", 0f);
				abilityModel1.BuffValue2 = data.GetFloat("BuffValue2", 0f);
				abilityModel1.BuffValue3 = data.GetFloat("BuffValue3", 0f);
				abilityModel1.PassiveChance = data.GetFloat("PassiveChance", 0f);
				abilityModel1.LifeTime = data.GetFloat("LifeTime", 0f);
				abilityModel1.BurstFrequency = data.GetFloat("BurstFrequency", 0f);
				// RangeMin/RangeMax and BurstDelayMin/BurstDelayMax are read independently, and
				// nothing here checks that the minimum is at most the maximum.
				abilityModel1.RangeMin = data.GetFloat("RangeMin", 0f);
				abilityModel1.RangeMax = data.GetFloat("RangeMax", 0f);
				abilityModel1.BurstDelayMin = data.GetFloat("BurstDelayMin", 0f);
				abilityModel1.BurstDelayMax = data.GetFloat("BurstDelayMax", 0f);
				abilityModel1.BulletSpeed = data.GetFloat("BulletSpeed", 0f);
				abilityModel1.TelegraphAngle = data.GetFloat("TelegraphAngle", 0f);
				abilityModel1.TelegraphSize = data.GetFloat("TelegraphSize", 0f);
				abilityModel1.Damage = data.GetFloat("Damage", 0f);
				abilityModel1.Heal = data.GetFloat("Heal", 0f);
				abilityModel1.AoeDamage = data.GetFloat("AoeDamage", 0f);
				abilityModel1.AoeRange = data.GetFloat("AoeRange", 0f);
				abilityModel = abilityModel1;
			}
			else
			{
				abilityModel = null;
			}
			return abilityModel;
		}
	}
}
