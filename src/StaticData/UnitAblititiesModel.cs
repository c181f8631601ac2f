/*
 * Pairs a unit id with an ability id, read from the keys Unit and Ability with 0 as fallback; a
 * null node gives null.
 */
using StaticData;
using utils;

namespace StaticData
{
	internal class UnitAblititiesModel
	{
		public int Unit;

		public int Ability;

		public UnitAblititiesModel()
		{
		}

		public static UnitAblititiesModel FromJson(JSONNode data)
		{
			UnitAblititiesModel unitAblititiesModel;
			if (data != null)
			{
				unitAblititiesModel = new UnitAblititiesModel();
				unitAblititiesModel.Unit = data.GetInt("Unit", 0);
				unitAblititiesModel.Ability = data.GetInt("Ability", 0);
			}
			else
			{
				unitAblititiesModel = null;
			}
			return unitAblititiesModel;
		}
	}
}
