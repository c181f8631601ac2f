using utils;

namespace UserData
{
	/// <summary>
	/// Resources, workers and inventory size. Mine* is production waiting to be gathered, and
	/// *Timer the Unix time of the last gathering.
	/// </summary>
	public class UserRes
	{
		public int Wood;
		public int Stone;
		public int Gold;
		public int Real;
		public int Workers;
		public int Inventory;
		public int MineWood;
		public int MineStone;
		public int MineGold;
		public int WoodTimer;
		public int StoneTimer;
		public int GoldTimer;

		public void Update(JSONNode data)
		{
			Wood = data.GetInt("Wood");
			Stone = data.GetInt("Stone");
			Gold = data.GetInt("Gold");
			Real = data.GetInt("Real");
			Workers = data.GetInt("Workers");
			Inventory = data.GetInt("Inventory");
			MineWood = data.GetInt("MineWood");
			MineStone = data.GetInt("MineStone");
			MineGold = data.GetInt("MineGold");
			WoodTimer = data.GetInt("WoodTimer");
			StoneTimer = data.GetInt("StoneTimer");
			GoldTimer = data.GetInt("GoldTimer");
		}

		public bool HaveResources(int wood, int stone, int gold, int real = 0)
		{
			return Wood >= wood && Stone >= stone && Gold >= gold && Real >= real;
		}

		/// <summary>
		/// A resource in the market's order: 0 wood, 1 stone, 2 gold, 3 crystals.
		/// </summary>
		public int GetResources(int resource)
		{
			switch (resource)
			{
				case 0: return Wood;
				case 1: return Stone;
				case 2: return Gold;
				default: return Real;
			}
		}
	}
}
