/*
 * Holds one targeting entry read from JSON: an id, a title, a unit type and ten float values, each
 * taken from the key of the same name with 0, None or an empty string as fallback; a null node
 * gives null.
 */
using StaticData;
using System;
using utils;

namespace StaticData
{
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

		public static TargetingModel FromJson(JSONNode data)
		{
			TargetingModel targetingModel;
			if (data != null)
			{
				targetingModel = new TargetingModel();
				targetingModel.ID = data.GetInt("ID", 0);
				targetingModel.Type = data.GetEnum<UnitType>("Type", UnitType.None);
				targetingModel.Title = data.GetKey("Title", string.Empty);
				targetingModel.Distance = data.GetFloat("Distance", 0f);
				targetingModel.Aim = data.GetFloat("Aim", 0f);
				targetingModel.Current = data.GetFloat("Current", 0f);
				targetingModel.DPS = data.GetFloat("DPS", 0f);
				targetingModel.OneShot = data.GetFloat("OneShot", 0f);
				targetingModel.TypePriority = data.GetFloat("TypePriority", 0f);
				targetingModel.TargetMove = data.GetFloat("TargetMove", 0f);
				targetingModel.TargetStand = data.GetFloat("TargetStand", 0f);
				// NumberOfTarget is read as a float, like every other value here except ID.
				targetingModel.NumberOfTarget = data.GetFloat("NumberOfTarget", 0f);
				targetingModel.TargetHP = data.GetFloat("TargetHP", 0f);
			}
			else
			{
				targetingModel = null;
			}
			return targetingModel;
		}
	}
}
