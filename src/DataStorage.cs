/*
 * Holds the game's shared data in static fields: user state and static reference tables filled by
 * the loader's request callbacks, plus battle data, an opponent crew and localization. The helper
 * methods read the string tables Constants and UserPrefs with typed parsing and defaults, and
 * check ship level caps against ShipExperience. The fields start null, so the helpers need their
 * tables loaded first.
 */
using System.Collections.Generic;
using System.Globalization;

using StaticData;

using UserData;

using System.Linq;

internal static class DataStorage
{
	// Пользовательское
	public static UserInfo		UserInfo;
		public static UserBuildingList	UserBuildings;
	public static UserUnitsList		UserUnits;
	public static UserSupportsList	UserSupports;
		public static	UserShipsList	UserShips;
		public static UserCrewList UserCrew;
   		public static UserAdventuesList	UserAdventures;
	public static UserProgress	UserProgress;
	public static UserDailyQuest UserDailycs;
    public static	UserInventory UserInventory;
	public static UserRes UserRes;
	public static UserObjectives UserObjectives;
	public static UserAchievs UserAchievs;
	public static UserStats UserStats;
	public static UserPotions UserPotions;
    /// <summary>
    /// Same type as UserPotions, filled from the tools endpoint.
    /// </summary>
    public static UserPotions UserTools;
    public static UserHeroAbilities UserHeroAbilities;
    public static UserGarbages UserGarbages;
    public static Dictionary<string, string> UserPrefs;

	public static UserData.OpponentCrew OpponentCrew;

	// Статик данные
	public static Dictionary<int, Exp>				Experience;
    public static List<ShipExp> ShipExperience;
    public static Dictionary<int, BuildingModel>	Buildings;
	public static Dictionary<int, WeaponModel>		Weapons;
	public static Dictionary<long, EquipModel>			Equip;
	public static Dictionary<long, UnitModel>			Units;
	public static Dictionary<long, SupportModel>		Supports;
		public static	Dictionary<long, ShipModel> Ships;
		public static Dictionary<long, TargetingModel> Targetings;
    public static Dictionary<long, AdventureModel> Adventures;
    public static Dictionary<long, AdventureCrewModel> AdventuresCrew;
    public static Dictionary<long, AdventureRewardModel> AdventuresReward;
    public static Dictionary<long, AbilityModel> Abilities;
    public static Dictionary<int, DivisionModel> Divisions;
    public static UnitAbilitiesModelList UnitAbilities;
    public static Dictionary<int, AchievModel> Achievements;
    public static Dictionary<int, ShipsSkins> ShipsSkins;

    public static Dictionary<string, string> Constants;

    // Боевые данные.
    public static BattleData BattleData;

	


	public static Localization Localization;
    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads as 1.5 even on devices that use a comma. A
    /// missing name or an unparsable value returns def. A call with only a name resolves to this
    /// overload and defaults to 1.
    /// </summary>
    public static float GetConstant(string name, float def = 1f)
    {
        float fVal;
        if (Constants.ContainsKey(name) && float.TryParse(Constants[name], NumberStyles.Float, CultureInfo.InvariantCulture, out fVal))
            return fVal;
        return def;
    }

	/// <summary>
	/// Chosen when def is an int, as in GetConstant(name, 5). Only a missing name falls back to
	/// def; a present value goes to Helper.Parse as is.
	/// </summary>
	public static int GetConstant(string name, int def)
	{
		if (Constants.ContainsKey(name))
			return Helper.Parse(Constants[name]);
		return def;
	}

    public static int GetUserPrefs(string name, int def)
    {
        if (UserPrefs.ContainsKey(name))
            return Helper.Parse(UserPrefs[name]);
        return def;
    }
    /// <summary>
    /// Changes only the in-memory dictionary, storing the decimal string that GetUserPrefs parses
    /// back.
    /// </summary>
    public static void SetUserPrefs(string name, int val)
    {
        UserPrefs[name] = val.ToString();
    }

    public static float GetArmoryDps(ArmorType armor, DamageType weapon)
    {
        // The key is the two enum names joined by an underscore. A pair with no constant gives 0.
        var key = armor+"_"+weapon;
        return GetConstant(key, 0f);
    }

    public static float GetConversionPrice(string give, string get)
    {
        var key = give+"_"+get;
        return GetConstant(key, 0.1f);
    }

    public static bool IsLastShipLevel(UserShip ship)
    {
        // True when no entry exists for this ship at the next level. For example, a ship at level
        // 5 is at its last level unless an entry for level 6 exists.
        return ShipExperience.FirstOrDefault(x => x.ID == ship.Ship && x.Level == ship.Level + 1) == null;
    }
}
