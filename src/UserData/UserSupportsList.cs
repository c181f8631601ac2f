using System.Collections.Generic;
using utils;

namespace UserData
{
	public class UserSupportsList
	{
		public List<UserSupport> Support = new List<UserSupport>();

		/// <summary>
		/// Replaces the list with a user/support answer.
		/// </summary>
		public void Update(JSONNode data)
		{
			Support.Clear();
			var list = data.GetArray("Support");
			for (var i = 0; i < list.Count; i++)
			{
				Support.Add(UserSupport.FromJson(list[i]));
			}
		}
	}
}
