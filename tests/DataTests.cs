/*
 * Checks the data models against server-shaped JSON. Each test fills the shared DataStorage tables
 * it needs, builds player objects from JSON and asserts what their lookups return. Because
 * DataStorage is static, each test assigns fresh tables at its start instead of relying on another
 * test's set-up. The Game collection keeps these tests from running in parallel with the others
 * that touch the same storage.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using StaticData;
using UserData;
using utils;
using Xunit;

// The rules of the data layer that the screens rest on. DataStorage is shared static state.
[Collection("Game")]
public class DataTests
{
	// Server-shaped JSON written with single quotes.
	private static JSONNode J(string text)
	{
		// Every single quote becomes a double quote, so the test texts keep apostrophes out of
		// their values.
		return JSON.Parse(text.Replace('\'', '"'));
	}

	[Fact]
	public void ShipLevelExperienceAndLooks()
	{
		// Ship 1 has experience rows for levels 1 and 2 only; the level 3 row belongs to ship 2,
		// so a ship 1 at level 3 finds no row.
		DataStorage.ShipExperience = J("{'ShipsExperience':[{'ID':1,'Level':1,'Exp':100},{'ID':1,'Level':2,'Exp':150},{'ID':2,'Level':3,'Exp':9}]}")
			.GetArray("ShipsExperience").Childs.Select(ShipExp.FromJson).ToList();
		// Skins 1 and 2 share avatar 3 and start at levels 1 and 3, so the prefab switches from
		// brig1 to brig3 only when the ship reaches level 3.
		DataStorage.ShipsSkins = J("[{'ID':1,'Avatar':3,'Level':1,'Prefub':'brig1'},{'ID':2,'Avatar':3,'Level':3,'Prefub':'brig3'},{'ID':3,'Avatar':4,'Level':1,'Prefub':'sloop'}]")
			.Childs.Select(ShipsSkins.FromJson).ToDictionary(x => x.ID);
		var ship = UserShip.FromJson(J("{'ID':7,'Ship':1,'Level':1,'SkinAvatar':3}"));

		Assert.Equal(100, ship.GetExp().Exp);
		Assert.False(DataStorage.IsLastShipLevel(ship));
		Assert.Equal("brig1", ship.GetPrefub());
		ship.Level = 2;
		Assert.Equal(150, ship.GetExp().Exp);
		// Level 2 is the highest row for ship 1, so it counts as the last level.
		Assert.True(DataStorage.IsLastShipLevel(ship));
		Assert.Equal("brig1", ship.GetPrefub());
		ship.Level = 3;
		Assert.Null(ship.GetExp());
		Assert.Equal("brig3", ship.GetPrefub());
	}

	[Fact]
	public void ShipCrewCaptainAndCadavres()
	{
		// Unit 10 is the only Hero, so crew member 1 is the captain of ship 7; ship 8's only
		// member is a Standart unit, so it has no captain.
		DataStorage.Units = J("[{'ID':10,'UnitType':'Hero'},{'ID':11,'UnitType':'Standart'}]").Childs.Select(UnitModel.FromJson).ToDictionary(x => (long)x.ID);
		DataStorage.UserUnits = new UserUnitsList();
		DataStorage.UserUnits.FromJson(J("{'Units':[{'ID':1,'Unit':10},{'ID':2,'Unit':11},{'ID':3,'Unit':11,'Cadaver':true},{'ID':4,'Unit':11}]}"));
		DataStorage.UserCrew = new UserCrewList();
		// Crew ID 2 appears twice on ship 7, once as Unit and once as Support. The expected counts
		// are Unit 2 (members 2 and 3), Hero 1 (member 1) and Support 1, so the hero is counted
		// apart from the other units.
		DataStorage.UserCrew.Crew.AddRange(J("{'Crew':[{'UserShip':7,'CrewID':1,'Type':'Unit'},{'UserShip':7,'CrewID':2,'Type':'Unit'},{'UserShip':7,'CrewID':3,'Type':'Unit'},{'UserShip':7,'CrewID':2,'Type':'Support'},{'UserShip':8,'CrewID':4,'Type':'Unit'}]}")
			.GetArray("Crew").Childs.Select(UserCrew.FromJson));
		var ship = new UserShip { ID = 7 };

		Assert.Equal(1, ship.GetCaptain().ID);
		Assert.Equal(2, ship.CrewCount(CrewType.Unit));
		Assert.Equal(1, ship.CrewCount(CrewType.Hero));
		Assert.Equal(1, ship.CrewCount(CrewType.Support));
		Assert.True(ship.HaveCadavres());
		// Index 2 is unit ID 3, the only cadaver, so clearing it leaves ship 7 with none.
		DataStorage.UserUnits.Units[2].Cadaver = false;
		Assert.False(ship.HaveCadavres());
		Assert.Null(new UserShip { ID = 8 }.GetCaptain());
	}

	[Fact]
	public void WarehouseCapsAndResources()
	{
		var warehouse = BuildingModel.FromJson(J("{'ID':5,'Type':'WareHouse','Level':2,'CapacityWood':100,'CapacityStone':200,'CapacityGold':300}"));
		var res = new UserRes();
		res.Update(J("{'Wood':50,'Stone':60,'Gold':70,'Real':5}"));

		// Index 3 is Real (skulls), which the warehouse does not cap, hence int.MaxValue.
		Assert.Equal(new[] { 100, 200, 300, int.MaxValue }, Enumerable.Range(0, 4).Select(warehouse.GetCapacity));
		Assert.Equal(new[] { 50, 60, 70, 5 }, Enumerable.Range(0, 4).Select(res.GetResources));
		Assert.True(res.HaveResources(50, 60, 70));
		Assert.False(res.HaveResources(0, 0, 71));
		// The fourth argument checks skulls: 6 asked against 5 held.
		Assert.False(res.HaveResources(0, 0, 0, 6));
	}

	[Fact]
	public void ConstantsWithTheirDefaults()
	{
		DataStorage.Constants = new Dictionary<string, string> { { "ShipsNamesCount", "4" }, { "None_Pierce", "2" }, { "wood_gold", "3" }, { "ShipRepairCoef", "x" } };

		// A missing key with no default given comes back as 1.
		Assert.Equal(1f, DataStorage.GetConstant("SupportUpgradeRealCoef"));
		// "x" does not parse, so the given default wins even though the key exists.
		Assert.Equal(0.1f, DataStorage.GetConstant("ShipRepairCoef", 0.1f));
		Assert.Equal(4, DataStorage.GetConstant("ShipsNamesCount", 1));
		Assert.Equal(1, DataStorage.GetConstant("TalentsResetPricePerLevel", 1));
		// Armor and damage are looked up under the key "None_Pierce"; a missing pair such as
		// None_Fire gives 0.
		Assert.Equal(2f, DataStorage.GetArmoryDps(ArmorType.None, DamageType.Pierce));
		Assert.Equal(0f, DataStorage.GetArmoryDps(ArmorType.None, DamageType.Fire));
		Assert.Equal(3f, DataStorage.GetConversionPrice("wood", "gold"));
		// Only wood_gold is set; gold_wood is missing, so the price comes back as 0.1.
		Assert.Equal(0.1f, DataStorage.GetConversionPrice("gold", "wood"));

		// The server writes fractions with a point, whatever the device's own separator.
		DataStorage.Constants["SupportUpgradeResourcesCoef"] = "1.5";
		var culture = CultureInfo.CurrentCulture;
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Assert.Equal(1.5f, DataStorage.GetConstant("SupportUpgradeResourcesCoef", 1f));
		}
		finally
		{
			// The culture is restored in finally so that other tests in the collection do not run
			// under the comma separator.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void PlayerListsFollowServerAnswers()
	{
		DataStorage.Buildings = J("[{'ID':1,'Type':'Main','Level':1},{'ID':2,'Type':'Main','Level':2}]").Childs.Select(BuildingModel.FromJson).ToDictionary(x => x.ID);
		DataStorage.UserBuildings = new UserBuildingList();
		// Main arrives with a running timer of 99 and Port at level 0; both go into the list.
		DataStorage.UserBuildings.Update(J("{'Buildings':[{'Type':'Main','Level':1,'Timer':99},{'Type':'Port','Level':0}]}"));
		var main = DataStorage.UserBuildings.Buildings[0];
		Assert.False(main.IsMaxLevel());
		main.CancelUpgradeBuildings();
		Assert.Equal(0, main.Timer);
		// The second answer leaves Port out, yet it stays: the count of 3 is Main, Port and
		// Smithy. Main is updated in place, not replaced.
		DataStorage.UserBuildings.Update(J("{'Buildings':[{'Type':'Main','Level':2},{'Type':'Smithy','Level':1}]}"));
		Assert.Same(main, DataStorage.UserBuildings.Buildings.Find(x => x.Type == BuildingType.Main));
		Assert.Equal(3, DataStorage.UserBuildings.Buildings.Count);
		// No model exists for Main level 3, so level 2 is the maximum.
		Assert.True(main.IsMaxLevel());
		Assert.Equal(2, DataStorage.UserBuildings.GetTawnhallLevel());
		Assert.Equal(1, UserBuilding.GetBuildingLevelOfType(BuildingType.Smithy));
		// A type the player lacks reports level 0.
		Assert.Equal(0, UserBuilding.GetBuildingLevelOfType(BuildingType.Inn));

		var supports = new UserSupportsList();
		supports.Update(J("{'Support':[{'ID':1,'Support':4,'Count':2},{'ID':2,'Support':5}]}"));
		supports.Update(J("{'Support':[{'ID':1,'Support':6,'Count':3}]}"));
		// Single() shows that the second answer replaced the whole list: entry 2 is gone and entry
		// 1 now holds support 6.
		Assert.Equal(6, supports.Support.Single().Support);

		var adventures = new UserAdventuesList();
		adventures.Adventures.Add(UserAdventure.FromJson(J("{'Adventure':3,'Stars':'Star2'}")));
		// Star2 counts as having both the first and the second star.
		Assert.True(adventures.Have(3, AdvStars.First));
		Assert.True(adventures.Have(3, AdvStars.Second));
		Assert.False(adventures.Have(3, AdvStars.Third));
		Assert.False(adventures.Have(4, AdvStars.First));

		var daily = new UserDailyQuest();
		daily.Update(J("{'Ad1':5,'Ad2':0,'Ad3':7,'AdTimer2':100}"));
		// Indexes are 0-based: GetId(2) reads Ad3 and GetTimer(1) reads AdTimer2.
		Assert.Equal(7, daily.GetId(2));
		Assert.Equal(100, daily.GetTimer(1));
		daily.ClearTimer(1);
		Assert.Equal(0, daily.AdTimer2);

		DataStorage.UserUnits = new UserUnitsList();
		DataStorage.UserUnits.FromJson(J("{'Units':[{'ID':1,'Unit':10,'MainHand':5,'Cloth':7}]}"));
		var inventory = new UserInventory();
		inventory.Inventory.AddRange(J("[{'ID':5,'Equip':20},{'ID':6,'Equip':20},{'ID':7,'Equip':21}]").Childs.Select(UserEquip.FromJson));
		// Unit 1 wears items 5 and 7, leaving item 6 (equip 20) as the only unequipped one; equip
		// 21 is item 7, which is worn.
		Assert.Equal(1, inventory.CountUnequipedItems());
		Assert.True(inventory.HaveUnequipedItem(20));
		Assert.False(inventory.HaveUnequipedItem(21));
	}
}
