/*
 * Holds one unit entry read from JSON. Several fields have initializers, and FromJson passes the
 * same values as fallbacks, so a unit built directly and one parsed from data missing those keys
 * start out alike: HP 100, Armor 10, CritChance 0.2, Speed 3.5, Level 1, PriceGold 1,
 * RestrictionType NeedInn. Other numbers fall back to 0, enums to None and text to an empty
 * string, and a null node yields null.
 */
using StaticData;
using utils;

namespace StaticData
{
	public class UnitModel
	{
		public int ID;

		public ShopType ShopType;

		public ArmorType ArmorType;

		public int DefaultMainHand;

		public int DefaultOffHand;

		public WeaponType MainHandType;

		public WeaponType OffHandType;

		public int AgroFunc;

		public int Agro;

		public UnitType UnitType;

		public int ExpReward;

		public int ExpLevel;

		public int Targeting;

		public int RestrictionValue;

		/// <summary>
		/// Description has no initializer, so it is null on a directly constructed unit but falls
		/// back to an empty string when parsed.
		/// </summary>
		public string Description;

		public int ParentId;

		public int PriceCrystals;

		public int ResPriceGold;

		public int ResPriceCrystals;

		public float Power;

		public int AdventureId;

		public int ResTimer;

		public int Avatar;

		/// <summary>
		/// Changing one of these initializers without changing the matching fallback in FromJson
		/// makes constructed and parsed units differ.
		/// </summary>
		public int HP = 100;

		public int Armor = 10;

		public float CritChance = 0.2f;

		public float CritFactor = 1f;

		public float Speed = 3.5f;

		public int Size = 1;

		public int AngularSpeed = 180;

		public int Acceleration = 8;

		public int Level = 1;

		public RestrictionType RestrictionType = RestrictionType.NeedInn;

		public string Title = string.Empty;

		public string Prefub = string.Empty;

		public int PriceGold = 1;

		public UnitModel()
		{
		}

		/// <summary>
		/// Each read overwrites the field's initializer with the data value or with the same
		/// fallback, and the order of the reads has no effect.
		/// </summary>
		public static UnitModel FromJson(JSONNode data)
		{
			UnitModel unitModel;
			if (data != null)
			{
				unitModel = new UnitModel();
				unitModel.ID = data.GetInt("ID", 0);
				unitModel.ShopType = data.GetEnum<ShopType>("ShopType", StaticData.ShopType.None);
				unitModel.ArmorType = data.GetEnum<ArmorType>("ArmorType", StaticData.ArmorType.None);
				unitModel.MainHandType = data.GetEnum<WeaponType>("MainHandType", WeaponType.None);
				unitModel.OffHandType = data.GetEnum<WeaponType>("OffHandType", WeaponType.None);
				unitModel.UnitType = data.GetEnum<UnitType>("UnitType", StaticData.UnitType.None);
				unitModel.RestrictionType = data.GetEnum<RestrictionType>("RestrictionType", StaticData.RestrictionType.NeedInn);
				unitModel.Title = data.GetKey("Title", string.Empty);
				unitModel.Description = data.GetKey("Description", string.Empty);
				// The prefab name is read from the key Prefub, spelled like the field, while
				// EquipModel reads its prefab from the key Prefab.
				unitModel.Prefub = data.GetKey("Prefub", string.Empty);
				unitModel.RestrictionValue = data.GetInt("RestrictionValue", 0);
				unitModel.AdventureId = data.GetInt("AdventureId", 0);
				unitModel.HP = data.GetInt("HP", 100);
				unitModel.Armor = data.GetInt("Armor", 10);
				unitModel.DefaultMainHand = data.GetInt("DefaultMainHand", 0);
				unitModel.DefaultOffHand = data.GetInt("DefaultOffHand", 0);
				unitModel.Size = data.GetInt("Size", 1);
				unitModel.AngularSpeed = data.GetInt("AngularSpeed", 180);
				unitModel.Acceleration = data.GetInt("Acceleration", 8);
				unitModel.AgroFunc = data.GetInt("AgroFunc", 0);
				unitModel.Agro = data.GetInt("Agro", 0);
				unitModel.ExpReward = data.GetInt("ExpReward", 0);
				unitModel.ExpLevel = data.GetInt("ExpLevel", 0);
				unitModel.Level = data.GetInt("Level", 1);
				unitModel.Targeting = data.GetInt("Targeting", 0);
				unitModel.ParentId = data.GetInt("ParentId", 0);
				unitModel.PriceGold = data.GetInt("PriceGold", 1);
				unitModel.PriceCrystals = data.GetInt("PriceCrystals", 0);
				unitModel.ResPriceGold = data.GetInt("ResPriceGold", 0);
				unitModel.ResPriceCrystals = data.GetInt("ResPriceCrystals", 0);
				unitModel.ResTimer = data.GetInt("ResTimer", 0);
				unitModel.Avatar = data.GetInt("Avatar", 0);
				unitModel.CritChance = data.GetFloat("CritChance", 0.2f);
				unitModel.CritFactor = data.GetFloat("CritFactor", 1f);
				unitModel.Speed = data.GetFloat("Speed", 3.5f);
				unitModel.Power = data.GetFloat("Power", 0f);
			}
			else
			{
				unitModel = null;
			}
			return unitModel;
		}
	}
}
