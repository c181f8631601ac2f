/*
 * Keeps the unit-to-ability pairs loaded from a JSON array.
 */
using StaticData;
using System.Collections.Generic;
using utils;

namespace StaticData
{
	internal class UnitAbilitiesModelList
	{
		public List<UnitAblititiesModel> UnitAbilities = new List<UnitAblititiesModel>();

		public UnitAbilitiesModelList()
		{
		}

		/// <summary>
		/// The old entries are cleared first, so each call replaces the list with one parsed entry
		/// per array element, in array order.
		/// </summary>
		public void Update(JSONNode data)
		{
			JSONArray asArray = data.AsArray;
			this.UnitAbilities.Clear();
			for (int i = 0; i < asArray.Count; i++)
			{
				this.UnitAbilities.Add(UnitAblititiesModel.FromJson(asArray[i]));
			}
		}
	}
}
