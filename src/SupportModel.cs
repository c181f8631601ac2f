using StaticData;
using System;
using utils;

/// <summary>
/// One support weapon row from the static data tables.
/// </summary>
public class SupportModel
{
	public int ID;

	/// <summary>
	/// The three For flags are independent and default to false. A row without them has all three
	/// false.
	/// </summary>
	public bool ForLight;

	public bool ForMedium;

	public bool ForHeavy;

	public StaticData.SupportClass Class;

	public StaticData.TargetType TargetType;

	public int Level;

	public string FxType;

	public StaticData.BuffType BuffType;

	public StaticData.BuffStat BuffStat1;

	public float BuffValue1;

	public StaticData.BuffStat BuffStat2;

	public float BuffValue2;

	public StaticData.BuffStat BuffStat3;

	public float BuffValue3;

	public float Delay;

	public float LifeTime;

	public int Capacity;

	public int Cost;

	/// <summary>
	/// Cooldown is a float here, unlike the integer Cooldown in AbilityModel.
	/// </summary>
	public float Cooldown;

	public int AmmoCount;

	public float BulletSpeed;

	public string BulletPrefab;

	public float BurstFrequency;

	public float BurstDelayMin;

	public float BurstDelayMax;

	public float RangeMin;

	public float RangeMax;

	public StaticData.TrajectoryType TrajectoryType;

	public int BurstCount;

	public string ShotSound;

	public string HitSound;

	public StaticData.TelegraphType Telegraph;

	public float TelegraphAngle;

	public float TelegraphSize;

	public string TelegraphPrefab;

	public int SpawnId;

	public int SpawnCount;

	public StaticData.DamageType DamageType;

	/// <summary>
	/// Damage, DamageRandom, Heal and AoeDamage are whole numbers here, unlike the float damage
	/// fields in AbilityModel.
	/// </summary>
	public int Damage;

	public int DamageRandom;

	public int Heal;

	public float AoeRange;

	public float BulletAoeRange;

	public int AoeDamage;

	public int RestrictionValue;

	public int WoodCost;

	public int StoneCost;

	public int GoldCost;

	public int RealCost;

	public string Animation;

	public string Title;

	public string Description;

	public string Icon;

	public float Power;

	public StaticData.LocatorType Locator;

	public int Targeting;

	public int Avatar;

	public StaticData.SupportType Type;

	public SupportModel()
	{
	}

	/// <summary>
	/// A null node gives null. Missing keys give None, an empty string, 0 or false, with one
	/// exception below.
	/// </summary>
	public static SupportModel FromJson(JSONNode data)
	{
		SupportModel supportModel;
		if (data != null)
		{
			SupportModel supportModel1 = new SupportModel();
			supportModel1.ID = data.GetInt("ID", 0);
			supportModel1.Class = data.GetEnum<StaticData.SupportClass>("Class", StaticData.SupportClass.None);
			supportModel1.TargetType = data.GetEnum<StaticData.TargetType>("TargetType", StaticData.TargetType.None);
			supportModel1.BuffType = data.GetEnum<StaticData.BuffType>("BuffType", StaticData.BuffType.None);
			supportModel1.BuffStat1 = data.GetEnum<StaticData.BuffStat>("BuffStat1", StaticData.BuffStat.None);
			supportModel1.BuffStat2 = data.GetEnum<StaticData.BuffStat>("BuffStat2", StaticData.BuffStat.None);
			supportModel1.BuffStat3 = data.GetEnum<StaticData.BuffStat>("BuffStat3", StaticData.BuffStat.None);
			supportModel1.TrajectoryType = data.GetEnum<StaticData.TrajectoryType>("TrajectoryType", StaticData.TrajectoryType.None);
			supportModel1.Telegraph = data.GetEnum<StaticData.TelegraphType>("Telegraph", StaticData.TelegraphType.None);
			supportModel1.DamageType = data.GetEnum<StaticData.DamageType>("DamageType", StaticData.DamageType.None);
			supportModel1.Locator = data.GetEnum<StaticData.LocatorType>("Locator", StaticData.LocatorType.None);
			// Type is the only enum here that does not fall back to None. A row without a Type
			// column becomes a Cannon.
			supportModel1.Type = data.GetEnum<StaticData.SupportType>("Type", StaticData.SupportType.Cannon);
			supportModel1.Icon = data.GetKey("Icon", string.Empty);
			supportModel1.FxType = data.GetKey("FxType", string.Empty);
			supportModel1.BulletPrefab = data.GetKey("BulletPrefab", string.Empty);
			supportModel1.ShotSound = data.GetKey("ShotSound", string.Empty);
			supportModel1.HitSound = data.GetKey("HitSound", string.Empty);
			supportModel1.TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty);
			supportModel1.Animation = data.GetKey("Animation", string.Empty);
			supportModel1.Title = data.GetKey("Title", string.Empty);
			supportModel1.Description = data.GetKey("Description", string.Empty);
			supportModel1.BuffValue1 = data.GetFloat("BuffValue1", 0f);
			supportModel1.BuffValue2 = data.GetFloat("BuffValue2", 0f);
			supportModel1.BuffValue3 = data.GetFloat("BuffValue3", 0f);
			supportModel1.Delay = data.GetFloat("Delay", 0f);
			supportModel1.LifeTime = data.GetFloat("LifeTime", 0f);
			supportModel1.Cooldown = data.GetFloat("Cooldown", 0f);
			supportModel1.BulletSpeed = data.GetFloat("BulletSpeed", 0f);
			supportModel1.BurstFrequency = data.GetFloat("BurstFrequency", 0f);
			supportModel1.BurstDelayMin = data.GetFloat("BurstDelayMin", 0f);
			supportModel1.BurstDelayMax = data.GetFloat("BurstDelayMax", 0f);
			supportModel1.RangeMin = data.GetFloat("RangeMin", 0f);
			supportModel1.RangeMax = data.GetFloat("RangeMax", 0f);
			supportModel1.TelegraphAngle = data.GetFloat("TelegraphAngle", 0f);
			supportModel1.TelegraphSize = data.GetFloat("TelegraphSize", 0f);
			supportModel1.Power = data.GetFloat("Power", 0f);
			supportModel1.Level = data.GetInt("Level", 0);
			supportModel1.Capacity = data.GetInt("Capacity", 0);
			supportModel1.Cost = data.GetInt("Cost", 0);
			supportModel1.AmmoCount = data.GetInt("AmmoCount", 0);
			supportModel1.BurstCount = data.GetInt("BurstCount", 0);
			supportModel1.SpawnId = data.GetInt("SpawnId", 0);
			supportModel1.SpawnCount = data.GetInt("SpawnCount", 0);
			supportModel1.Damage = data.GetInt("Damage", 0);
			supportModel1.DamageRandom = data.GetInt("DamageRandom", 0);
			supportModel1.Heal = data.GetInt("Heal", 0);
			supportModel1.AoeRange = data.GetFloat("AoeRange", 0f);
			supportModel1.BulletAoeRange = data.GetFloat("BulletAoeRange", 0f);
			supportModel1.AoeDamage = data.GetInt("AoeDamage", 0);
			supportModel1.RestrictionValue = data.GetInt("RestrictionValue", 0);
			supportModel1.WoodCost = data.GetInt("WoodCost", 0);
			supportModel1.StoneCost = data.GetInt("StoneCost", 0);
			supportModel1.GoldCost = data.GetInt("GoldCost", 0);
			supportModel1.RealCost = data.GetInt("RealCost", 0);
			supportModel1.Targeting = data.GetInt("Targeting", 0);
			supportModel1.Avatar = data.GetInt("Avatar", 0);
			supportModel1.ForLight = data.GetBool("ForLight", false);
			supportModel1.ForMedium = data.GetBool("ForMedium", false);
			supportModel1.ForHeavy = data.GetBool("ForHeavy", false);
			supportModel = supportModel1;
		}
		else
		{
			supportModel = null;
		}
		return supportModel;
	}
}
