using utils;

namespace StaticData
{
	/// <summary>
	/// One of the player's objectives (user/objectives). Avatar names the unit or support to
	/// act on, 0 for none; RewardValue is an equip id when RewardType is Equip.
	/// </summary>
	public class ObjectivesModel
	{
		public ObjectivesType Type;
		public int Value;
		public int Current;
		public AdvStars Stars;
		public RewardType RewardType;
		public int RewardValue;
		public int Avatar;

		public static ObjectivesModel FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ObjectivesModel
			{
				Type = data.GetEnum("Type", ObjectivesType.None),
				Value = data.GetInt("Value"),
				Current = data.GetInt("Current"),
				Stars = data.GetEnum("Stars", AdvStars.None),
				RewardType = data.GetEnum("RewardType", RewardType.None),
				RewardValue = data.GetInt("RewardValue"),
				Avatar = data.GetInt("Avatar")
			};
		}
	}
}
