/*
 * Holds one equipment entry read from a JSON node. FromJson creates a fresh EquipModel and fills
 * every public field from the key of the same name, passing None, an empty string or zero as the
 * fallback for each read. A null node yields null instead of an object, so callers must check the
 * result before use. The parameterless constructor leaves every field at its language default, so
 * its strings are null rather than empty.
 */
using StaticData;
using System;
using utils;

public class EquipModel
{
	public int ID;

	public EquipType Type;

	public WeaponType WeaponType;

	public int Upgrade;

	public int BonusUpgrade;

	public BuffType BuffType;

	/// <summary>
	/// Stored under the key BafStat1, spelled like the field, while the second stat uses the key
	/// BuffStat2; data files have to match both spellings.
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
	/// Each read stands alone, so the order of the lines has no effect; a field added to the class
	/// stays at its default until it gets its own read here.
	/// </summary>
	public static EquipModel FromJson(JSONNode data)
	{
		EquipModel equipModel;
		if (data != null)
		{
			equipModel = new EquipModel();
			equipModel.ID = data.GetInt("ID", 0);
			equipModel.Type = data.GetEnum<EquipType>("Type", EquipType.None);
			equipModel.WeaponType = data.GetEnum<WeaponType>("WeaponType", WeaponType.None);
			equipModel.BuffType = data.GetEnum<BuffType>("BuffType", BuffType.None);
			equipModel.BafStat1 = data.GetEnum<BuffStat>("BafStat1", BuffStat.None);
			equipModel.BuffStat2 = data.GetEnum<BuffStat>("BuffStat2", BuffStat.None);
			equipModel.AdventureStars = data.GetEnum<AdvStars>("AdventureStars", AdvStars.None);
			equipModel.Icon = data.GetKey("Icon", string.Empty);
			equipModel.Title = data.GetKey("Title", string.Empty);
			equipModel.Description = data.GetKey("Description", string.Empty);
			equipModel.Prefab = data.GetKey("Prefab", string.Empty);
			equipModel.FxType = data.GetKey("FxType", string.Empty);
			equipModel.BuffValue1 = data.GetFloat("BuffValue1", 0f);
			equipModel.BuffValue2 = data.GetFloat("BuffValue2", 0f);
			equipModel.Upgrade = data.GetInt("Upgrade", 0);
			equipModel.BonusUpgrade = data.GetInt("BonusUpgrade", 0);
			equipModel.AbilityId = data.GetInt("AbilityId", 0);
			equipModel.ChargeAmount = data.GetInt("ChargeAmount", 0);
			equipModel.WoodCost = data.GetInt("WoodCost", 0);
			equipModel.StoneCost = data.GetInt("StoneCost", 0);
			equipModel.GoldCost = data.GetInt("GoldCost", 0);
			equipModel.RealCost = data.GetInt("RealCost", 0);
			equipModel.SellPrice = data.GetInt("SellPrice", 0);
			equipModel.RestrictionValue = data.GetInt("RestrictionValue", 0);
			equipModel.MinUnitLevel = data.GetInt("MinUnitLevel", 0);
			equipModel.AdventureId = data.GetInt("AdventureId", 0);
			equipModel.Quality = data.GetInt("Quality", 0);
		}
		else
		{
			equipModel = null;
		}
		return equipModel;
	}
}
