using System.Linq;
using StaticData;
using utils;

namespace UserData
{
	/// <summary>
	/// A building of the player. Timer is the Unix time its upgrade ends, 0 when none runs.
	/// </summary>
	public class UserBuilding
	{
		public BuildingType Type;
		public int Level;
		public int Timer;

		public void Update(JSONNode data)
		{
			Type = data.GetEnum("Type", BuildingType.None);
			Level = data.GetInt("Level");
			Timer = data.GetInt("Timer");
		}

		/// <summary>
		/// Stops the running upgrade locally; the server's answer carries any refund.
		/// </summary>
		public void CancelUpgradeBuildings()
		{
			Timer = 0;
		}

		public bool IsMaxLevel()
		{
			return !DataStorage.Buildings.Values.Any(x => x.Type == Type && x.Level == Level + 1);
		}

		/// <summary>
		/// 0 when the player has no building of that type.
		/// </summary>
		public static int GetBuildingLevelOfType(BuildingType type)
		{
			var building = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == type);
			return building != null ? building.Level : 0;
		}
	}
}
