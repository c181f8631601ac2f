/*
 * Holds one ability entry. FromJson fills every public field from the JSON key of the same name,
 * with None as the enum fallback, an empty string for text and zero for numbers, and returns null
 * for a null node. The object is plain data with no checks, so ranges, counts and ids keep
 * whatever values the data holds.
 */
using StaticData;
using utils;

namespace StaticData
{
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
		/// The three stat and value slots are read in matching pairs, BuffStat1 with BuffValue1 and
		/// so on; a missing stat reads as None while its value falls back to 0.
		/// </summary>
		public BuffStat BuffStat1;

		public float BuffValue1;

		public BuffStat BuffStat2;

		public float BuffValue2;

		public BuffStat BuffStat3;

		public float BuffValue3;

		public float PassiveChance;

		/// <summary>
		/// Stuck, Cooldown and the two burst sizes are whole numbers, while LifeTime and the burst
		/// timings are floats.
		/// </summary>
		public int Stuck;

		public float LifeTime;

		public int Cooldown;

		public float BurstFrequency;

		/// <summary>
		/// RangeMin and RangeMax, like BurstDelayMin and BurstDelayMax below, are read
		/// independently, so nothing here keeps the minimum at or below the maximum.
		/// </summary>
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

		/// <summary>
		/// Damage, Heal and AoeDamage are floats here, while SupportModel reads its Damage, Heal
		/// and AoeDamage as ints.
		/// </summary>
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
		/// Each read stands alone, so the order of the lines has no effect; a field added to the
		/// class keeps its default until it gets its own read here.
		/// </summary>
		public static AbilityModel FromJson(JSONNode data)
		{
			AbilityModel abilityModel;
			if (data != null)
			{
				abilityModel = new AbilityModel();
				abilityModel.ID = data.GetInt("ID", 0);
				abilityModel.Class = data.GetEnum<AbilityClass>("Class", AbilityClass.None);
				// TargetType, AbilityType, BuffType, BulletType and DamageType share their names
				// with their enum types, and their fallbacks are written with the full StaticData
				// name.
				abilityModel.TargetType = data.GetEnum<TargetType>("TargetType", StaticData.TargetType.None);
				abilityModel.AbilityType = data.GetEnum<AbilityType>("AbilityType", StaticData.AbilityType.None);
				abilityModel.BuffType = data.GetEnum<BuffType>("BuffType", StaticData.BuffType.None);
				abilityModel.RestrictionStat = data.GetEnum<BuffStat>("RestrictionStat", BuffStat.None);
				abilityModel.RestrictionCond = data.GetEnum<RestrictionCondition>("RestrictionCond", RestrictionCondition.None);
				abilityModel.BuffStat1 = data.GetEnum<BuffStat>("BuffStat1", BuffStat.None);
				abilityModel.BuffStat2 = data.GetEnum<BuffStat>("BuffStat2", BuffStat.None);
				abilityModel.BuffStat3 = data.GetEnum<BuffStat>("BuffStat3", BuffStat.None);
				// The trajectory comes from the key Trajectory, whereas SupportModel reads the
				// same enum from the key TrajectoryType.
				abilityModel.Trajectory = data.GetEnum<TrajectoryType>("Trajectory", TrajectoryType.None);
				abilityModel.BulletType = data.GetEnum<BulletType>("BulletType", StaticData.BulletType.None);
				abilityModel.Telegraph = data.GetEnum<TelegraphType>("Telegraph", TelegraphType.None);
				abilityModel.DamageType = data.GetEnum<DamageType>("DamageType", StaticData.DamageType.None);
				abilityModel.AuraUnitType = data.GetEnum<UnitType>("AuraUnitType", UnitType.None);
				abilityModel.FxType = data.GetKey("FxType", string.Empty);
				abilityModel.Title = data.GetKey("Title", string.Empty);
				abilityModel.Description = data.GetKey("Description", string.Empty);
				abilityModel.Animation = data.GetKey("Animation", string.Empty);
				abilityModel.Icon = data.GetKey("Icon", string.Empty);
				abilityModel.TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty);
				abilityModel.Level = data.GetInt("Level", 0);
				abilityModel.Stuck = data.GetInt("Stuck", 0);
				abilityModel.Cooldown = data.GetInt("Cooldown", 0);
				abilityModel.BurstSize1 = data.GetInt("BurstSize1", 0);
				abilityModel.BurstSize2 = data.GetInt("BurstSize2", 0);
				abilityModel.Dispersion = data.GetInt("Dispersion", 0);
				abilityModel.DamageRandom = data.GetInt("DamageRandom", 0);
				abilityModel.BattleSlot = data.GetInt("BattleSlot", 0);
				abilityModel.Targeting = data.GetInt("Targeting", 0);
				abilityModel.Avatar = data.GetInt("Avatar", 0);
				abilityModel.RestrictionVal = data.GetFloat("RestrictionVal", 0f);
				abilityModel.BuffValue1 = data.GetFloat("BuffValue1", 0f);
				abilityModel.BuffValue2 = data.GetFloat("BuffValue2", 0f);
				abilityModel.BuffValue3 = data.GetFloat("BuffValue3", 0f);
				abilityModel.PassiveChance = data.GetFloat("PassiveChance", 0f);
				abilityModel.LifeTime = data.GetFloat("LifeTime", 0f);
				abilityModel.BurstFrequency = data.GetFloat("BurstFrequency", 0f);
				abilityModel.RangeMin = data.GetFloat("RangeMin", 0f);
				abilityModel.RangeMax = data.GetFloat("RangeMax", 0f);
				abilityModel.BurstDelayMin = data.GetFloat("BurstDelayMin", 0f);
				abilityModel.BurstDelayMax = data.GetFloat("BurstDelayMax", 0f);
				abilityModel.BulletSpeed = data.GetFloat("BulletSpeed", 0f);
				abilityModel.TelegraphAngle = data.GetFloat("TelegraphAngle", 0f);
				abilityModel.TelegraphSize = data.GetFloat("TelegraphSize", 0f);
				abilityModel.Damage = data.GetFloat("Damage", 0f);
				abilityModel.Heal = data.GetFloat("Heal", 0f);
				abilityModel.AoeDamage = data.GetFloat("AoeDamage", 0f);
				abilityModel.AoeRange = data.GetFloat("AoeRange", 0f);
			}
			else
			{
				abilityModel = null;
			}
			return abilityModel;
		}
	}
}
