using StaticData;
using utils;

namespace UserData
{
	/// <summary>
	/// A pick-up on the island at slot Place; Timer is 0 while it lies there.
	/// </summary>
	public class UserGarbage
	{
		public int Place;
		public RewardType Type;
		public int Value;
		public int Timer;

		public static UserGarbage FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new UserGarbage
			{
				Place = data.GetInt("Place"),
				Type = data.GetEnum("Type", RewardType.None),
				Value = data.GetInt("Value"),
				Timer = data.GetInt("Timer")
			};
		}
	}
}
