using StaticData;
using utils;

namespace UserData
{
	/// <summary>
	/// The best star tier the player has won in one adventure.
	/// </summary>
	public class UserAdventure
	{
		public int Adventure;
		public AdvStars Stars;

		public static UserAdventure FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new UserAdventure
			{
				Adventure = data.GetInt("Adventure"),
				Stars = data.GetEnum("Stars", AdvStars.None)
			};
		}
	}
}
