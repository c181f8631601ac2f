using utils;

namespace UserData
{
	/// <summary>
	/// The player's account. Tutor is the saved tutorial step, "-" when it is done.
	/// </summary>
	public class UserInfo
	{
		public int ID;
		public string Name;
		public string Tutor;
		public int Experience;

		public void Update(JSONNode data)
		{
			ID = data.GetInt("ID");
			Name = data.GetKey("Name");
			Tutor = data.GetKey("Tutor");
			Experience = data.GetInt("Experience");
		}
	}
}
