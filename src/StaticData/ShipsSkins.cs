using utils;

namespace StaticData
{
	/// <summary>
	/// A ship look: the skins of one Avatar differ by the ship Level from which they show.
	/// </summary>
	public class ShipsSkins
	{
		public int ID;
		public int Avatar;
		public int Level;
		public string Prefub;

		public static ShipsSkins FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new ShipsSkins
			{
				ID = data.GetInt("ID"),
				Avatar = data.GetInt("Avatar"),
				Level = data.GetInt("Level"),
				Prefub = data.GetKey("Prefub")
			};
		}
	}
}
