/*
 * Holds one support entry read from JSON. FromJson fills every public field from the key of the
 * same name and returns null for a null node. Most enums fall back to None, text to an empty
 * string, numbers to 0 and the three For flags to false, but Type falls back to
 * SupportType.Cannon. The class is plain data, and none of its values are checked or combined
 * here.
 */
using StaticData;
using System;
using utils;

public class SupportModel
{
	public int ID;

	/// <summary>
	/// ForLight, ForMedium and ForHeavy are independent booleans, so the data can set any
	/// combination, including all false.
	/// </summary>
	public bool ForLight;

	public bool ForMedium;

	public bool ForHeavy;

	public StaticData.SupportClass Class;

	public StaticData.TargetType TargetType;

	public int Level;

	public string FxType;

	public StaticData.BuffType BuffType;

	/// <summary>
	/// The stat and value slots are read in matching pairs; a missing stat gives None and its value
	/// gives 0.
	/// </summary>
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
	/// Cooldown is a float here, while AbilityModel stores its Cooldown as an int.
	/// </summary>
	public float Cooldown;

	public int AmmoCount;

	public float BulletSpeed;

	public string BulletPrefab;

	public float BurstFrequency;

	public float BurstDelayMin;

	public float BurstDelayMax;

	/// <summary>
	/// The minimum and maximum pairs for range and burst delay are read separately, with no check
	/// that one stays under the other.
	/// </summary>
	public float RangeMin;

	public float RangeMax;

	/// <summary>
	/// Read from the key TrajectoryType, the same as the field, whereas AbilityModel uses the key
	/// Trajectory for this enum.
	/// </summary>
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
	/// Damage, DamageRandom, Heal and AoeDamage are ints, while AoeRange and BulletAoeRange are
	/// floats; AbilityModel keeps its Damage, Heal and AoeDamage as floats.
	/// </summary>
	public int Damage;

	public int DamageRandom;

	public int Heal;

	public float AoeRange;

	public float BulletAoeRange;

	public int AoeDamage;

	public int RestrictionValue;

	/// <summary>
	/// The four cost fields share names with those on EquipModel and are read the same way, each
	/// defaulting to 0.
	/// </summary>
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
	/// Every read stands alone, so reordering the lines changes nothing; a new field needs its own
	/// read or it stays at its default, which for strings is null rather than empty.
	/// </summary>
	public static SupportModel FromJson(JSONNode data)
	{
		SupportModel supportModel;
		if (data != null)
		{
			supportModel = new SupportModel();
			supportModel.ID = data.GetInt("ID", 0);
			supportModel.Class = data.GetEnum<StaticData.SupportClass>("Class", StaticData.SupportClass.None);
			supportModel.TargetType = data.GetEnum<StaticData.TargetType>("TargetType", StaticData.TargetType.None);
			supportModel.BuffType = data.GetEnum<StaticData.BuffType>("BuffType", StaticData.BuffType.None);
			supportModel.BuffStat1 = data.GetEnum<StaticData.BuffStat>("BuffStat1", StaticData.BuffStat.None);
			supportModel.BuffStat2 = data.GetEnum<StaticData.BuffStat>("BuffStat2", StaticData.BuffStat.None);
			supportModel.BuffStat3 = data.GetEnum<StaticData.BuffStat>("BuffStat3", StaticData.BuffStat.None);
			supportModel.TrajectoryType = data.GetEnum<StaticData.TrajectoryType>("TrajectoryType", StaticData.TrajectoryType.None);
			supportModel.Telegraph = data.GetEnum<StaticData.TelegraphType>("Telegraph", StaticData.TelegraphType.None);
			supportModel.DamageType = data.GetEnum<StaticData.DamageType>("DamageType", StaticData.DamageType.None);
			supportModel.Locator = data.GetEnum<StaticData.LocatorType>("Locator", StaticData.LocatorType.None);
			supportModel.Type = data.GetEnum<StaticData.SupportType>("Type", StaticData.SupportType.Cannon);
			supportModel.Icon = data.GetKey("Icon", string.Empty);
			supportModel.FxType = data.GetKey("FxType", string.Empty);
			supportModel.BulletPrefab = data.GetKey("BulletPrefab", string.Empty);
			supportModel.ShotSound = data.GetKey("ShotSound", string.Empty);
			supportModel.HitSound = data.GetKey("HitSound", string.Empty);
			supportModel.TelegraphPrefab = data.GetKey("TelegraphPrefab", string.Empty);
			supportModel.Animation = data.GetKey("Animation", string.Empty);
			supportModel.Title = data.GetKey("Title", string.Empty);
			supportModel.Description = data.GetKey("Description", string.Empty);
			supportModel.BuffValue1 = data.GetFloat("BuffValue1", 0f);
			supportModel.BuffValue2 = data.GetFloat("BuffValue2", 0f);
			supportModel.BuffValue3 = data.GetFloat("BuffValue3", 0f);
			supportModel.Delay = data.GetFloat("Delay", 0f);
			supportModel.LifeTime = data.GetFloat("LifeTime", 0f);
			supportModel.Cooldown = data.GetFloat("Cooldown", 0f);
			supportModel.BulletSpeed = data.GetFloat("BulletSpeed", 0f);
			supportModel.BurstFrequency = data.GetFloat("BurstFrequency", 0f);
			supportModel.BurstDelayMin = data.GetFloat("BurstDelayMin", 0f);
			supportModel.BurstDelayMax = data.GetFloat("BurstDelayMax", 0f);
			supportModel.RangeMin = data.GetFloat("RangeMin", 0f);
			supportModel.RangeMax = data.GetFloat("RangeMax", 0f);
			supportModel.TelegraphAngle = data.GetFloat("TelegraphAngle", 0f);
			supportModel.TelegraphSize = data.GetFloat("TelegraphSize", 0f);
			supportModel.Power = data.GetFloat("Power", 0f);
			supportModel.Level = data.GetInt("Level", 0);
			supportModel.Capacity = data.GetInt("Capacity", 0);
			supportModel.Cost = data.GetInt("Cost", 0);
			supportModel.AmmoCount = data.GetInt("AmmoCount", 0);
			supportModel.BurstCount = data.GetInt("BurstCount", 0);
			supportModel.SpawnId = data.GetInt("SpawnId", 0);
			supportModel.SpawnCount = data.GetInt("SpawnCount", 0);
			supportModel.Damage = data.GetInt("Damage", 0);
			supportModel.DamageRandom = data.GetInt("DamageRandom", 0);
			supportModel.Heal = data.GetInt("Heal", 0);
			// AoeRange and BulletAoeRange come from two separate keys, each with its own 0
			// fallback.
			supportModel.AoeRange = data.GetFloat("AoeRange", 0f);
			supportModel.BulletAoeRange = data.GetFloat("BulletAoeRange", 0f);
			supportModel.AoeDamage = data.GetInt("AoeDamage", 0);
			supportModel.RestrictionValue = data.GetInt("RestrictionValue", 0);
			supportModel.WoodCost = data.GetInt("WoodCost", 0);
			supportModel.StoneCost = data.GetInt("StoneCost", 0);
			supportModel.GoldCost = data.GetInt("GoldCost", 0);
			supportModel.RealCost = data.GetInt("RealCost", 0);
			supportModel.Targeting = data.GetInt("Targeting", 0);
			supportModel.Avatar = data.GetInt("Avatar", 0);
			supportModel.ForLight = data.GetBool("ForLight", false);
			supportModel.ForMedium = data.GetBool("ForMedium", false);
			supportModel.ForHeavy = data.GetBool("ForHeavy", false);
		}
		else
		{
			supportModel = null;
		}
		return supportModel;
	}
}
