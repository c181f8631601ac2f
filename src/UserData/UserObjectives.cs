using System.Collections.Generic;
using StaticData;
using utils;

namespace UserData
{
	public class UserObjectives
	{
		public List<ObjectivesModel> Objectives = new List<ObjectivesModel>();

		/// <summary>
		/// Takes the objectives array and replaces the list with it.
		/// </summary>
		public void Update(JSONNode data)
		{
			Objectives.Clear();
			for (var i = 0; i < data.Count; i++)
			{
				Objectives.Add(ObjectivesModel.FromJson(data[i]));
			}
		}
	}
}
