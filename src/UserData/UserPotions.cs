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
	}
}
