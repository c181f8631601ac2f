using System.Collections.Generic;
using utils;

namespace UserData
{
	public class UserUnitsList
	{
		public List<UserUnit> Units = new List<UserUnit>();

		/// <summary>
		/// Fills the list from a user/units answer, {"Units":[...]}.
		/// </summary>
		public void FromJson(JSONNode data)
		{
			var list = data.GetArray("Units");
			for (var i = 0; i < list.Count; i++)
			{
				Units.Add(UserUnit.FromJson(list[i]));
			}
		}
	}
}
