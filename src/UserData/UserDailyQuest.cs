using utils;

namespace UserData
{
	/// <summary>
	/// The three daily adventures (0 for none) and the Unix times their slots reopen. The index
	/// methods take the slot 0..2.
	/// </summary>
	public class UserDailyQuest
	{
		public int Ad1;
		public int Ad2;
		public int Ad3;
		public int AdTimer1;
		public int AdTimer2;
		public int AdTimer3;

		public void Update(JSONNode data)
		{
			Ad1 = data.GetInt("Ad1");
			Ad2 = data.GetInt("Ad2");
			Ad3 = data.GetInt("Ad3");
			AdTimer1 = data.GetInt("AdTimer1");
			AdTimer2 = data.GetInt("AdTimer2");
			AdTimer3 = data.GetInt("AdTimer3");
		}

		public int GetId(int slot)
		{
			return slot == 0 ? Ad1 : slot == 1 ? Ad2 : Ad3;
		}

		public int GetTimer(int slot)
		{
			return slot == 0 ? AdTimer1 : slot == 1 ? AdTimer2 : AdTimer3;
		}

		public void ClearTimer(int slot)
		{
			if (slot == 0)
				AdTimer1 = 0;
			else if (slot == 1)
				AdTimer2 = 0;
			else
				AdTimer3 = 0;
		}
	}
}
