using utils;

namespace UserData
{
	/// <summary>
	/// An item in the inventory: ID is what units wear, Equip the equip model id.
	/// </summary>
	public class UserEquip
	{
		public int ID;
		public int Equip;
		public int Charges;

		public static UserEquip FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			return new UserEquip
			{
				ID = data.GetInt("ID"),
				Equip = data.GetInt("Equip"),
				Charges = data.GetInt("Charges")
			};
		}
	}
}
