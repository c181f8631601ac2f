using utils;

namespace StaticData
{
	/// <summary>
	/// A ship for sale. Capacity, Support and Hold are the base values that the ship's talents
	/// add to, up to the Max* levels.
	/// </summary>
	public class ShipModel
	{
		public int ID;
		public int Capacity;
		public int Support;
		public int Hold;
		public int MaxCapacity;
		public int MaxSupport;
		public int MaxRepair;
		public int MaxHold;
		public int GoldCost;
		public int RealCost;

		public static ShipModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipModel
			{
				ID = data.GetInt("ID"),
				Capacity = data.GetInt("Capacity"),
				Support = data.GetInt("Support"),
				Hold = data.GetInt("Hold"),
				MaxCapacity = data.GetInt("MaxCapacity"),
				MaxSupport = data.GetInt("MaxSupport"),
				MaxRepair = data.GetInt("MaxRepair"),
				MaxHold = data.GetInt("MaxHold"),
				GoldCost = data.GetInt("GoldCost"),
				RealCost = data.GetInt("RealCost")
			};
		}
	}
}
