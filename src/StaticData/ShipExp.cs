using utils;

namespace StaticData
{
	/// <summary>
	/// One level of a ship model (ID is the ship model id). Exp is the experience that takes the
	/// ship to the next level.
	/// </summary>
	public class ShipExp
	{
		public int ID;
		public int Level;
		public int Exp;
		public int RepairCost;
		public int RepairTime;

		public static ShipExp FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipExp
			{
				ID = data.GetInt("ID"),
				Level = data.GetInt("Level"),
				Exp = data.GetInt("Exp"),
				RepairCost = data.GetInt("RepairCost"),
				RepairTime = data.GetInt("RepairTime")
			};
		}
	}
}
