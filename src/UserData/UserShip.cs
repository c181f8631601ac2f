using System.Collections.Generic;
using System.Linq;
using StaticData;
using utils;

namespace UserData
{
	/// <summary>
	/// A ship of the player. Ship is the ship model id, Name the index of its name text,
	/// Capacity, Support, RepairBonus and Hold the talent levels bought, and Timer the Unix time
	/// its repair ends.
	/// </summary>
	public class UserShip
	{
		public int ID;
		public int Ship;
		public int Name;
		public int Level;
		public int Exp;
		public int Talents;
		public int Capacity;
		public int Support;
		public int RepairBonus;
		public int Hold;
		public int Timer;
		public int SkinAvatar;

		public static UserShip FromJson(JSONNode data)
		{
			if (data == null)
			{
				return null;
			}

			var ship = new UserShip();
			ship.Update(data);
			return ship;
		}

		public void Update(JSONNode data)
		{
			ID = data.GetInt("ID");
			Ship = data.GetInt("Ship");
			Name = data.GetInt("Name");
			Level = data.GetInt("Level");
			Exp = data.GetInt("Exp");
			Talents = data.GetInt("Talents");
			Capacity = data.GetInt("Capacity");
			Support = data.GetInt("Support");
			RepairBonus = data.GetInt("RepairBonus");
			Hold = data.GetInt("Hold");
			Timer = data.GetInt("Timer");
			SkinAvatar = data.GetInt("SkinAvatar");
		}

		/// <summary>
		/// The row of the ship's current level: the experience to the next level and the repair
		/// price and time.
		/// </summary>
		public ShipExp GetExp()
		{
			return DataStorage.ShipExperience.FirstOrDefault(x => x.ID == Ship && x.Level == Level);
		}

		/// <summary>
		/// The skin of the ship's avatar with the highest level the ship has reached.
		/// </summary>
		public string GetPrefub()
		{
			return DataStorage.ShipsSkins.Values.Where(x => x.Avatar == SkinAvatar && x.Level <= Level).OrderBy(x => x.Level).Last().Prefub;
		}

		public int GetHoldRes()
		{
			return DataStorage.Ships[Ship].Hold + Hold;
		}

		/// <summary>
		/// The hero among the ship's units, or null.
		/// </summary>
		public UserUnit GetCaptain()
		{
			return CrewUnits().FirstOrDefault(IsHero);
		}

		/// <summary>
		/// Supports on board, or units: heroes for Hero, the others for Unit.
		/// </summary>
		public int CrewCount(CrewType type)
		{
			if (type == CrewType.Support)
				return DataStorage.UserCrew.Crew.Count(x => x.UserShip == ID && x.Type == type);
			return CrewUnits().Count(x => IsHero(x) == (type == CrewType.Hero));
		}

		public bool HaveCadavres()
		{
			return CrewUnits().Any(x => x.Cadaver);
		}

		private IEnumerable<UserUnit> CrewUnits()
		{
			return DataStorage.UserCrew.Crew.Where(x => x.UserShip == ID && x.Type == CrewType.Unit)
				.Select(x => HelperDataStorage.GetUserUnitById(x.CrewID)).Where(x => x != null);
		}

		private static bool IsHero(UserUnit unit)
		{
			return DataStorage.Units[unit.Unit].UnitType == UnitType.Hero;
		}
	}
}
