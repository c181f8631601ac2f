using StaticData;
using System;
using utils;

/// <summary>
/// One equipment row from the static data tables.
/// </summary>
public class EquipModel
{
	public int ID;

	public EquipType Type;

	public WeaponType WeaponType;

	public int Upgrade;

	public int BonusUpgrade;

	public BuffType BuffType;

	/// <summary>
	/// The field and its JSON column are both spelled BafStat1, while the second stat is BuffStat2.
	/// A table column named BuffStat1 would not be read.
	/// </summary>
	public BuffStat BafStat1;

	public float BuffValue1;

	public BuffStat BuffStat2;

	public float BuffValue2;

	public int AbilityId;

	public int ChargeAmount;

	public string Prefab;

	public string Icon;

	public string FxType;

	public int WoodCost;

	public int StoneCost;

	public int GoldCost;

	public int RealCost;

	public int SellPrice;

	public int RestrictionValue;

	public int MinUnitLevel;

	public int AdventureId;

	public int Quality;

	public AdvStars AdventureStars;

	public string Title;

	public string Description;

	public EquipModel()
	{
	}

	/// <summary>
	/// A null node gives null. Missing keys give None, an empty string or 0.
	/// </summary>
	public static EquipModel FromJson(JSONNode data)
	{
		EquipModel equipModel;
		if (data != null)
		{
			EquipModel equipModel1 = new EquipModel();
			equipModel1.ID = data.GetInt("ID", 0);
			equipModel1.Type = data.GetEnum<EquipType>("Type", EquipType.None);
			equipModel1.WeaponType = data.GetEnum<WeaponType>("WeaponType", WeaponType.None);
			equipModel1.BuffType = data.GetEnum<BuffType>("BuffType", BuffType.None);
			equipModel1.BafStat1 = data.GetEnum<BuffStat>("BafStat1", BuffStat.None);
			equipModel1.BuffStat2 = data.GetEnum<BuffStat>("BuffStat2", BuffStat.None);
			equipModel1.AdventureStars = data.GetEnum<AdvStars>("AdventureStars", AdvStars.None);
			equipModel1.Icon = data.GetKey("Icon", string.Empty);
			equipModel1.Title = data.GetKey("Title", string.Empty);
			equipModel1.Description = data.GetKey("Description", string.Empty);
			equipModel1.Prefab = data.GetKey("Prefab", string.Empty);
			equipModel1.FxType = data.GetKey("FxType", string.Empty);
			equipModel1.BuffValue1 = data.GetFloat("BuffValue1", 0f);
			equipModel1.BuffValue2 = data.GetFloat("BuffValue2", 0f);
			equipModel1.Upgrade = data.GetInt("Upgrade", 0);
			equipModel1.BonusUpgrade = data.GetInt("BonusUpgrade", 0);
			equipModel1.AbilityId = data.GetInt("AbilityId", 0);
			equipModel1.ChargeAmount = data.GetInt("ChargeAmount", 0);
			equipModel1.WoodCost = data.GetInt("WoodCost", 0);
			equipModel1.StoneCost = data.GetInt("StoneCost", 0);
			equipModel1.GoldCost = data.GetInt("GoldCost", 0);
			equipModel1.RealCost = data.GetInt("RealCost", 0);
			equipModel1.SellPrice = data.GetInt("SellPrice", 0);
			equipModel1.RestrictionValue = data.GetInt("RestrictionValue", 0);
			equipModel1.MinUnitLevel = data.GetInt("MinUnitLevel", 0);
			equipModel1.AdventureId = data.GetInt("AdventureId", 0);
			// Quality and every cost and price default to 0 when the column is absent.
			equipModel1.Quality = data.GetInt("Quality", 0);
			equipModel = equipModel1;
		}
		else
		{
			equipModel = null;
		}
		return equipModel;
	}
}
