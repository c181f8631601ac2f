using StaticData;
using utils;

namespace UserData
{
	/// <summary>
	/// A place on a ship: CrewID is a UserUnit or UserSupport id according to Type, Position the
	/// cell (-1 for none).
	/// </summary>
	public class UserCrew
	{
		public int UserShip;
		public int CrewID;
		public CrewType Type;
		public int Position;

		public static UserCrew FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new UserCrew
			{
				UserShip = data.GetInt("UserShip"),
				CrewID = data.GetInt("CrewID"),
				Type = data.GetEnum("Type", CrewType.Unit),
				Position = data.GetInt("Position", -1)
			};
		}
	}
}
