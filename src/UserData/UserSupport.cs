using utils;

namespace UserData
{
	/// <summary>
	/// A support of the player: Support is the support model id, Count its charges.
	/// </summary>
	public class UserSupport
	{
		public int ID;
		public int Support;
		public int Count;

		public static UserSupport FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new UserSupport
			{
				ID = data.GetInt("ID"),
				Support = data.GetInt("Support"),
				Count = data.GetInt("Count")
			};
		}
	}
}
