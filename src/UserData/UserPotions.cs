using utils;

namespace UserData
{
	/// <summary>
	/// Stocks of the three sizes of experience flask (or of ship tool box, for UserTools): the
	/// count held, the count bought in the current period and the Unix time that period ends.
	/// </summary>
	public class UserPotions
	{
		public int SmallCount;
		public int MediumCount;
		public int BigCount;
		public int SmallBuy;
		public int MediumBuy;
		public int BigBuy;
		public int SmallTimer;
		public int MediumTimer;
		public int BigTimer;

		public void Update(JSONNode data)
		{
			SmallCount = data.GetInt("SmallCount");
			MediumCount = data.GetInt("MediumCount");
			BigCount = data.GetInt("BigCount");
			SmallBuy = data.GetInt("SmallBuy");
			MediumBuy = data.GetInt("MediumBuy");
			BigBuy = data.GetInt("BigBuy");
			SmallTimer = data.GetInt("SmallTimer");
			MediumTimer = data.GetInt("MediumTimer");
			BigTimer = data.GetInt("BigTimer");
		}

		/// <summary>
		/// The name of a size in the constants: 1 "Small", 2 "Medium", anything else "Big".
		/// </summary>
		public static string SizeName(int size)
		{
			return size == 1 ? "Small" : size == 2 ? "Medium" : "Big";
		}

		/// <summary>
		/// Adds count of a size to the held and bought counts; a negative count takes them back.
		/// </summary>
		public void AddBought(int size, int count)
		{
			if (size == 1)
			{
				SmallCount += count;
				SmallBuy += count;
			}
			else if (size == 2)
			{
				MediumCount += count;
				MediumBuy += count;
			}
			else
			{
				BigCount += count;
				BigBuy += count;
			}
		}
	}
}
