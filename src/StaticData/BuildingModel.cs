/*
 * Holds one building row of static data: costs, build time, resource caps and production. FromJson
 * builds it from a JSON node and returns null for a null node, reading Type and ProductType with
 * None as their fallback. GetCapacity maps a resource index to the matching cap.
 */
using utils;

namespace StaticData
{
	/// <summary>
	/// One building type at one level. TawnHallLevel is the Main level the row requires.
	/// </summary>
	public class BuildingModel
	{
		public int ID;
		public BuildingType Type;
		public int Level;
		public string Title;
		public string Description;
		public string Sprite;
		public int WoodCost;
		public int StoneCost;
		public int GoldCost;
		public int RealCost;
		public int BuildingTime;
		public int SpeedUpCost;
		public int TawnHallLevel;
		public int CapacityWood;
		public int CapacityStone;
		public int CapacityGold;
		public int CapacityUnits;
		public ProductType ProductType;
		public int ProductionAmount;
		public int ProductionPeriod;

		public static BuildingModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new BuildingModel
			{
				ID = data.GetInt("ID"),
				Type = data.GetEnum("Type", BuildingType.None),
				Level = data.GetInt("Level"),
				Title = data.GetKey("Title"),
				Description = data.GetKey("Description"),
				Sprite = data.GetKey("Sprite"),
				WoodCost = data.GetInt("WoodCost"),
				StoneCost = data.GetInt("StoneCost"),
				GoldCost = data.GetInt("GoldCost"),
				RealCost = data.GetInt("RealCost"),
				BuildingTime = data.GetInt("BuildingTime"),
				SpeedUpCost = data.GetInt("SpeedUpCost"),
				TawnHallLevel = data.GetInt("TawnHallLevel"),
				CapacityWood = data.GetInt("CapacityWood"),
				CapacityStone = data.GetInt("CapacityStone"),
				CapacityGold = data.GetInt("CapacityGold"),
				CapacityUnits = data.GetInt("CapacityUnits"),
				ProductType = data.GetEnum("ProductType", ProductType.None),
				ProductionAmount = data.GetInt("ProductionAmount"),
				ProductionPeriod = data.GetInt("ProductionPeriod")
			};
		}

		/// <summary>
		/// The cap for a resource in the market's order (0 wood, 1 stone, 2 gold); crystals
		/// (3) have no cap.
		/// </summary>
		public int GetCapacity(int resource)
		{
			// Example: GetCapacity(1) returns CapacityStone. Any index other than 0, 1 or 2,
			// including crystals at 3, falls to the default.
			switch (resource)
			{
				case 0: return CapacityWood;
				case 1: return CapacityStone;
				case 2: return CapacityGold;
				// int.MaxValue means no cap, so callers need no special case for an uncapped
				// resource.
				default: return int.MaxValue;
			}
		}
	}
}
