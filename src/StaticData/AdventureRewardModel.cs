/*
 * One reward row of an adventure at a star tier, built by FromJson; a null node gives null, and
 * Stars and Type fall back to None.
 */
using utils;

namespace StaticData
{
	public class AdventureRewardModel
	{
		public int Adventure;
		public AdvStars Stars;
		public RewardType Type;
		public int Value;

		public static AdventureRewardModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new AdventureRewardModel
			{
				Adventure = data.GetInt("Adventure"),
				Stars = data.GetEnum("Stars", AdvStars.None),
				Type = data.GetEnum("Type", RewardType.None),
				Value = data.GetInt("Value")
			};
		}
	}
}
