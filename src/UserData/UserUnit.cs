using System;
using utils;

namespace UserData
{
	/// <summary>
	/// A hero or soldier of the player. Unit is the unit model id; a Cadaver has fallen and waits
	/// for resurrection, which ends by itself at ResTimer (Unix time) when that is set.
	/// </summary>
	public class UserUnit : EquipUnit
	{
		public int Unit;
		public int Exp;
		public bool Cadaver;
		public int ResTimer;
		public int Talents;
		public int BoughtTalents;

		public static UserUnit FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			var unit = new UserUnit();
			unit.Update(data);
			return unit;
		}

		public void Update(JSONNode data)
		{
			ID = data.GetInt("ID");
			Unit = data.GetInt("Unit");
			Exp = data.GetInt("Exp");
			Cadaver = data.GetBool("Cadaver", false);
			ResTimer = data.GetInt("ResTimer");
			Talents = data.GetInt("Talents");
			BoughtTalents = data.GetInt("BoughtTalents");
			MainHand = data.GetInt("MainHand");
			OffHand = data.GetInt("OffHand");
			Cloth = data.GetInt("Cloth");
		}

		/// <summary>
		/// Resurrects at once for gold or, when gold is false, for crystals. The command changes
		/// the state before done runs.
		/// </summary>
		public void CallResurect(bool gold, Action done)
		{
			new CmdUnitRes(this, !gold).DoIt();
			done();
		}
	}
}
