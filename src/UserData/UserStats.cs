/*
 * Battle counters of the player; Update overwrites every field, and a key missing from the answer
 * sets that field to 0.
 */
using utils;

namespace UserData
{
	public class UserStats
	{
		public int AdvLose;
		public int ArenaWins;
		public int PvpaAttacks;
		public int PvpaWins;
		public int SiegesWins;

		public void Update(JSONNode data)
		{
			AdvLose = data.GetInt("AdvLose");
			ArenaWins = data.GetInt("ArenaWins");
			PvpaAttacks = data.GetInt("PvpaAttacks");
			PvpaWins = data.GetInt("PvpaWins");
			SiegesWins = data.GetInt("SiegesWins");
		}
	}
}
