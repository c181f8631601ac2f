namespace UserData
{
	/// <summary>
	/// The type of DataStorage.OpponentCrew, which nothing fills or reads.
	/// </summary>
	public class OpponentCrew
	{
	}
}
