using utils;

namespace UserData
{
	/// <summary>
	/// The player's progress on one achievement (an AchievModel id).
	/// </summary>
	public class UserAchiev
	{
		public int Achievement;
		public int Value;
		public bool Done;

		public static UserAchiev FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			var achiev = new UserAchiev();
			achiev.Update(data);
			return achiev;
		}

		public void Update(JSONNode data)
		{
			Achievement = data.GetInt("Achievement");
			Value = data.GetInt("Value");
			Done = data.GetBool("Done", false);
		}
	}
}
