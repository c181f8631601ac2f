/// <summary>
/// Игрок в рейтинге.
/// </summary>
internal class RatingRecordItem
{
	public int Changes;
	public string Nick;
	public string Clan;
	public int Wins;
	public int Siege;
	public int Rating;
	public int Level;
	public int Division;

	/// <summary>
	/// Copies each field from the JSON node, with the second argument as the fallback for a missing
	/// key: zero or empty for all fields except Level, which falls back to 1.
	/// </summary>
	public void Setup(utils.JSONNode data)
	{
		Changes    = data.GetInt("Change", 0);
		Nick       = data.GetKey("Name", string.Empty);
		Clan       = data.GetKey("Clan", string.Empty);
		Wins       = data.GetInt("Wins", 0);
		Siege      = data.GetInt("Siege", 0);
		Rating     = data.GetInt("Rating", 0);
		Level      = data.GetInt("Level", 1);
		Division   = data.GetInt("Division", 0);
	}
}
