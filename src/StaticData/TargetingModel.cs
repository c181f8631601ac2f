using StaticData;
using System;
using utils;

namespace StaticData
{
	/// <summary>
	/// One targeting row from the static data tables. Every weight is a float.
	/// </summary>
	internal class TargetingModel
	{
		public int ID;

		public string Title;

		public UnitType Type;

		public float Distance;

		public float Aim;

		public float Current;

		public float DPS;

		public float OneShot;

		public float TypePriority;

		public float TargetMove;

		public float TargetStand;

		public float NumberOfTarget;

		public float TargetHP;

		public TargetingModel()
		{
		}

		/// <summary>
		/// A null node gives null. Each absent weight column reads as 0, and Type as None.
		/// </summary>
		public static TargetingModel FromJson(JSONNode data)
		{
			TargetingModel targetingModel;
			if (data != null)
			{
				TargetingModel targetingModel1 = new TargetingModel();
				targetingModel1.ID = data.GetInt("ID", 0);
				targetingModel1.Type = data.GetEnum<UnitType>("Type", UnitType.None);
				targetingModel1.Title = data.GetKey("Title", string.Empty);
				targetingModel1.Distance = data.GetFloat("Distance", 0f);
				targetingModel1.Aim = data.GetFloat("Aim", 0f);
				targetingModel1.Current = data.GetFloat("Current", 0f);
				targetingModel1.DPS = data.GetFloat("DPS", 0f);
				targetingModel1.OneShot = data.GetFloat("OneShot", 0f);
				targetingModel1.TypePriority = data.GetFloat("TypePriority", 0f);
				targetingModel1.TargetMove = data.GetFloat("TargetMove", 0f);
				targetingModel1.TargetStand = data.GetFloat("TargetStand", 0f);
				targetingModel1.NumberOfTarget = data.GetFloat("NumberOfTarget", 0f);
				targetingModel1.TargetHP = data.GetFloat("TargetHP", 0f);
				targetingModel = targetingModel1;
			}
			else
			{
				targetingModel = null;
			}
			return targetingModel;
		}
	}
}
