using utils;

namespace UserData
{
	/// <summary>
	/// Story position, arena standing (Division is a DivisionModel id) and objectives state.
	/// </summary>
	public class UserProgress
	{
		public int Act;
		public int Island;
		public int Division;
		public int Rating;
		public int ShieldTimer;
		public int ObjectivesPoints;
		public int ObjectivesReset;

		public void Update(JSONNode data)
		{
			Act = data.GetInt("Act");
			Island = data.GetInt("Island");
			Division = data.GetInt("Division");
			Rating = data.GetInt("Rating");
			ShieldTimer = data.GetInt("ShieldTimer");
			ObjectivesPoints = data.GetInt("ObjectivesPoints");
			ObjectivesReset = data.GetInt("ObjectivesReset");
		}
	}
}
