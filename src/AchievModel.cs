using utils;

/// <summary>
/// One row of static/achievements, shown by the old achievements screen.
/// </summary>
public class AchievModel
{
	public int ID;
	public string Title;
	public string Description;
	public int Value;
	public int RewardExp;
	public int RewardReal;

	public static AchievModel FromJson(JSONNode data)
	{
		if (data == null)
		{
			return null;
		}

		return new AchievModel
		{
			ID = data.GetInt("ID"),
			Title = data.GetKey("Title"),
			Description = data.GetKey("Description"),
			Value = data.GetInt("Value"),
			RewardExp = data.GetInt("RewardExp"),
			RewardReal = data.GetInt("RewardReal")
		};
	}
}
