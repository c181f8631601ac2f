using utils;

namespace StaticData
{
	/// <summary>
	/// One enemy of an adventure at one star tier. CrewID is the unit (or support) model id, and
	/// the inherited equipment ids are equip model ids.
	/// </summary>
	public class AdventureCrewModel : UserData.EquipUnit
	{
		public int Adventure;
		public AdvStars Stars;
		public CrewType Type;
		public int CrewID;
		public int Position;

		public static AdventureCrewModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureCrewModel
			{
				ID = data.GetInt("ID"),
				Adventure = data.GetInt("Adventure"),
				Stars = data.GetEnum("Stars", AdvStars.None),
				Type = data.GetEnum("Type", CrewType.Unit),
				CrewID = data.GetInt("CrewID"),
				Position = data.GetInt("Position", -1),
				MainHand = data.GetInt("MainHand"),
				OffHand = data.GetInt("OffHand"),
				Cloth = data.GetInt("Cloth")
			};
		}
	}
}
