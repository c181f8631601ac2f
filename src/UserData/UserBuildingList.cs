using System.Collections.Generic;
using StaticData;
using utils;

namespace UserData
{
	public class UserBuildingList
	{
		public List<UserBuilding> Buildings = new List<UserBuilding>();

		/// <summary>
		/// Applies a user/buildings answer in place, matching by type, since the island views keep
		/// their UserBuilding objects.
		/// </summary>
		public void Update(JSONNode data)
		{
			var list = data.GetArray("Buildings");
			for (var i = 0; i < list.Count; i++)
			{
				var type = list[i].GetEnum("Type", BuildingType.None);
				var building = Buildings.Find(x => x.Type == type);
				if (building == null)
				{
					building = new UserBuilding();
					Buildings.Add(building);
				}
				building.Update(list[i]);
			}
		}

		public int GetTawnhallLevel()
		{
			return UserBuilding.GetBuildingLevelOfType(BuildingType.Main);
		}
	}
}
