using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;
using Xunit;
using Object = UnityEngine.Object;

// The battle's rules in-process through the game's own classes: abilities and supports and the buffs
// they carry, the teams' field, the units' fight and the ships' shells, on a field and storages as
// the battle scenes hold them and small data tables set below. DataStorage is shared static state.
[Collection("Game")]
public class BattleRuleTests : IDisposable
{
	private const string Field = "storages CharactersStorage ShipStorage ShipStorage.Prefabs=@prefabs/sloop\n" +
		"cells PlacementCells CellCorner=@cells/cell PlayerShipPlace=@cells/player_ship EnemyShipPlace=@cells/enemy_ship\n" +
		"  cell Image\n  player_ship Transform.localPosition=4,0,-6\n  enemy_ship Transform.localPosition=-23,0,-6\n" +
		"prefabs -\n  sloop ShipView Animation\n    cannonball0 AmmoView\n";

	private static readonly UserShip Sloop = new UserShip { ID = 1, SkinAvatar = 1, Level = 1 };

	// Server-shaped JSON written with single quotes.
	private static JSONNode J(string text)
	{
		return JSON.Parse(text.Replace('\'', '"'));
	}

	public BattleRuleTests()
	{
		Engine.ContentRoot = null;
		DataStorage.Constants = new Dictionary<string, string> { { "ArmorHealth", "0.02" }, { "None_Chop", "1" }, { "None_Pierce", "1" } };
		DataStorage.Weapons = J("[{'ID':1,'Damage':12,'MaxDistance':1.2,'BurstDelayMin':1,'BurstDelayMax':1.5,'DamageType':'Chop'}," +
			"{'ID':2,'Damage':8,'MaxDistance':8,'BurstDelayMin':1.5,'BurstDelayMax':2,'DamageType':'Pierce'}]").Childs.Select(WeaponModel.FromJson).ToDictionary(x => x.ID);
		// A swordsman, and a bowman with an off-hand bow and no main-hand weapon.
		DataStorage.Units = J("[{'ID':11,'Prefub':'swordsman','UnitType':'Infantry','ArmorType':'None','HP':120,'Armor':9,'DefaultMainHand':1,'Targeting':1}," +
			"{'ID':20,'Prefub':'swordsman','UnitType':'Range','ArmorType':'None','HP':100,'Armor':9,'DefaultOffHand':2,'Targeting':1}]").Childs.Select(UnitModel.FromJson).ToDictionary(x => (long)x.ID);
		DataStorage.Targetings = J("[{'ID':1,'Type':'Infantry','Distance':1,'Aim':0.5,'Current':-1,'DPS':-0.5,'OneShot':-0.2}]").Childs.Select(TargetingModel.FromJson).ToDictionary(x => (long)x.ID);
		DataStorage.UnitAbilities = new UnitAbilitiesModelList();
		DataStorage.ShipsSkins = J("[{'ID':1,'Avatar':1,'Level':1,'Prefub':'sloop'}]").Childs.Select(ShipsSkins.FromJson).ToDictionary(x => x.ID);
		DataStorage.UserUnits = new UserUnitsList { Units = { new UserUnit { ID = 1, Unit = 11 } } };
		DataStorage.UserInventory = new UserInventory();
		DataStorage.Localization = null;
		// The units' views read the options, which register with the saver.
		if (Saver.Instance == null)
			new Saver();
	}

	public void Dispose()
	{
		foreach (var root in Engine.Roots)
			Object.DestroyImmediate(root);
	}

	// A battle of the player's swordsman against the given enemy unit, whose side also carries the
	// given supports, loaded as an adventure's.
	private static BattleController Battle(int enemyUnit, params string[] supports)
	{
		var cells = ViewLoader.Load(Field)[1].GetComponent<PlacementCells>();
		cells.Init(20, 12, 4);
		Host.Frames(1);
		var models = supports.Select(s => SupportModel.FromJson(J(s))).ToList();
		DataStorage.Supports = models.ToDictionary(x => (long)x.ID);
		var crew = new List<AdventureCrewModel> { new AdventureCrewModel { Type = CrewType.Unit, CrewID = enemyUnit } };
		crew.AddRange(models.Select(x => new AdventureCrewModel { Type = CrewType.Support, CrewID = x.ID }));
		var battle = new BattleController();
		battle.Load(new BattleData
		{
			UserShip = Sloop,
			UserCrew = new List<UserCrew> { new UserCrew { UserShip = 1, CrewID = 1, Type = CrewType.Unit, Position = 5 } },
			EnemyShip = Sloop,
			AdvCrew = crew
		}, cells);
		return battle;
	}

	private static void Frames(BattleController battle, int count)
	{
		for (var i = 0; i < count; i++)
		{
			Engine.Frame();
			battle.Update();
		}
	}

	// What the unit's buffs of a stat add up to, whether or not their apply delay has run out.
	private static float Buff(UnitController unit, BuffStat stat)
	{
		return Enumerable.Range(0, unit.Buffs.Count).Select(i => unit.Buffs[i]).Where(b => b.Stat == stat).Sum(b => b.Value);
	}

	private static UnitController Unit(BattleController battle, Team team)
	{
		return (team == Team.PLayer ? battle.PlayerTeam : battle.EnemyTeam).GetUnit().Single();
	}

	// Each of an ability's three buff stats takes its own value, whether the buffs ride on a target
	// cast's impact, an area cast's or are put on the caster; one third stat alone keeps its slot.
	[Fact]
	public void AnAbilitysBuffsCarryEachStatsOwnValue()
	{
		var battle = Battle(11);
		var unit = Unit(battle, Team.PLayer);
		var weapon = DataStorage.Weapons[1];
		const string stats = "'BuffType':'Curse','BuffStat1':'Damage','BuffValue1':1,'BuffStat2':'Armor','BuffValue2':2,'BuffStat3':'Speed','BuffValue3':3,'LifeTime':30";
		Func<string, AbilityController> ability = row => new AbilityController(AbilityModel.FromJson(J("{'ID':1," + row + "}")), Team.PLayer);

		var target = ability("'Class':'TargetCast','AbilityType':'Active'," + stats).CalcImpact(weapon, unit, null);
		Assert.Equal(new[] { 1f, 2f, 3f }, target.Buffs.Select(b => b.Value));
		var area = ability("'Class':'AreaCast','AbilityType':'Active'," + stats).CalcAreaCastImpact(weapon, unit, Vector3.zero);
		Assert.Equal(new[] { 1f, 2f, 3f }, area.Buffs.Select(b => b.Value));
		var third = ability("'Class':'TargetCast','AbilityType':'Active','BuffType':'Curse','BuffStat3':'Speed','BuffValue3':3,'LifeTime':30").CalcImpact(weapon, unit, null);
		Assert.Equal(BuffStat.Speed, third.Buffs[0].Stat);
		var thirdArea = ability("'Class':'AreaCast','AbilityType':'Active','BuffType':'Curse','BuffStat3':'Speed','BuffValue3':3,'LifeTime':30").CalcAreaCastImpact(weapon, unit, Vector3.zero);
		Assert.Equal(BuffStat.Speed, thirdArea.Buffs[0].Stat);

		ability("'Class':'SelfCast','AbilityType':'Active'," + stats).ProcessActive(unit, null);
		Assert.Equal(2f, Buff(unit, BuffStat.Armor));
		Assert.Equal(3f, Buff(unit, BuffStat.Speed));
	}

	// An enemy ship's area support puts each buff stat's own value on the player's unit, and one third
	// stat alone reaches it rather than a damage buff in its slot; a target support with one third
	// stat alone puts no damage buff on its target in that stat's place.
	[Fact]
	public void ASupportsBuffsCarryEachStatsOwnValue()
	{
		const string row = "'Class':'AreaCast','TargetType':'Enemy','Telegraph':'Circle','AoeRange':100,'Capacity':5,'AmmoCount':1,'Cooldown':10,'Targeting':1,'BuffType':'Curse','LifeTime':30";
		var battle = Battle(11,
			"{'ID':1," + row + ",'BuffStat1':'Damage','BuffValue1':1,'BuffStat2':'Armor','BuffValue2':2,'BuffStat3':'CritChance','BuffValue3':0.5}",
			"{'ID':2," + row + ",'BuffStat3':'Speed','BuffValue3':3}",
			"{'ID':3,'Class':'TargetCast','TargetType':'Enemy','Capacity':5,'AmmoCount':1,'Cooldown':10,'Targeting':1,'BuffType':'Curse','LifeTime':30,'BuffStat3':'Speed','BuffValue3':3}");
		var unit = Unit(battle, Team.PLayer);

		battle.EnemyTeam.GetSupport(2).ApplyToTarget(unit);
		Assert.Equal(0, unit.Buffs.Count);

		battle.UseSupport(battle.EnemyTeam.GetSupport(0), unit.Position);
		battle.UseSupport(battle.EnemyTeam.GetSupport(1), unit.Position);
		Frames(battle, 10);
		Assert.Equal(1f, Buff(unit, BuffStat.Damage));
		Assert.Equal(2f, Buff(unit, BuffStat.Armor));
		Assert.Equal(0.5f, Buff(unit, BuffStat.CritChance));
		Assert.Equal(3f, Buff(unit, BuffStat.Speed));
	}

	// A friendly support's healing circle, with the buff it carries, lands on the caster's own side.
	[Fact]
	public void AFriendlyHealingCircleLandsOnTheCastersSide()
	{
		var battle = Battle(11, "{'ID':1,'Class':'AreaCast','TargetType':'Friend','Telegraph':'Circle','AoeRange':100,'Heal':10,'Capacity':5,'AmmoCount':1,'Cooldown':10,'Targeting':1," +
			"'BuffType':'Curse','BuffStat1':'Armor','BuffValue1':2,'LifeTime':30}");
		var enemy = Unit(battle, Team.Enemy);

		battle.UseSupport(battle.EnemyTeam.GetSupport(0), enemy.Position);
		Frames(battle, 10);
		Assert.Equal(2f, Buff(enemy, BuffStat.Armor));
		Assert.Equal(0f, Buff(Unit(battle, Team.PLayer), BuffStat.Armor));
	}

	// A unit with an off-hand bow and no main-hand weapon picks its target and shoots it.
	[Fact]
	public void AUnitWithOnlyAnOffHandWeaponShoots()
	{
		var battle = Battle(20);
		var bowman = Unit(battle, Team.Enemy);
		bowman.Position = Unit(battle, Team.PLayer).Position + new Vector3(-5, 0, 0);
		battle.Start();
		for (var i = 0; i < 300 && bowman.DoesDamage == 0; i++)
			Frames(battle, 1);
		Assert.True(bowman.DoesDamage > 0);
	}

	// After the battle the teams' cleanup takes their units and ships off the scene.
	[Fact]
	public void TheCleanupTakesTheUnitsAndShipsOffTheScene()
	{
		var battle = Battle(11);
		Func<string, int> count = name => Engine.Roots.Count(x => x.name == name);
		Assert.Equal(new[] { 2, 2 }, new[] { count("swordsman(Clone)"), count("sloop(Clone)") });
		battle.PlayerTeam.DoCleanup();
		battle.EnemyTeam.DoCleanup();
		Assert.Equal(new[] { 0, 0 }, new[] { count("swordsman(Clone)"), count("sloop(Clone)") });
	}

	// The armor constant reads the same where the decimal separator is a comma.
	[Fact]
	public void ArmorCountsUnderACommaDecimalCulture()
	{
		var battle = Battle(11);
		var cached = typeof(UnitController).GetField("_armorHealth", BindingFlags.NonPublic | BindingFlags.Static);
		var culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			cached.SetValue(null, -1f);
			// Armor 9 at 0.02 a point takes 0.18 / 1.18 of the damage off.
			Assert.Equal(85, Unit(battle, Team.PLayer).RecalcDefDamage(DamageType.Chop, 100));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			cached.SetValue(null, -1f);
		}
	}

	// A ship's shell still in flight keeps the next shot back, and the shell is gone once it has
	// landed.
	[Fact]
	public void AShellInFlightIsTheOnlyOneAndGoesOnceItLands()
	{
		var ship = ViewLoader.Load("ship\n  cannonball0 AmmoView\n")[0];
		var ammo = new AmmoController(ship.transform.GetChild(0).GetComponent<AmmoView>());
		Func<int> shells = () => Engine.Roots.Sum(x => x.GetComponentsInChildren<AmmoView>(true).Length);
		ammo.DoRun(new Vector3(30, 0, 0), 10, 0.1f, TrajectoryType.Direct);
		for (var i = 0; i < 10; i++)
		{
			Engine.Frame();
			ammo.DoUpdate();
		}
		ammo.DoRun(new Vector3(0, 0, 30), 10, 0.1f, TrajectoryType.Direct);
		Assert.Equal(2, shells());
		for (var i = 0; i < 300 && shells() > 1; i++)
		{
			Engine.Frame();
			ammo.DoUpdate();
		}
		Assert.Equal(1, shells());
	}

	// A unit's DPS counts a fractional attack-speed buff of its gear in full.
	[Fact]
	public void TheDpsCountsAFractionalAttackSpeedBuff()
	{
		var view = ViewLoader.Load("params VarParams\n  item RectTransform\n    txt_name Text\n    icon Image\n")[0];
		Host.Frames(1);
		DataStorage.Equip = J("[{'ID':30,'Type':'MainHand','BuffType':'Curse','BafStat1':'AttackSpeed','BuffValue1':-0.25}]").Childs.Select(EquipModel.FromJson).ToDictionary(x => (long)x.ID);
		DataStorage.UserInventory.Inventory.Add(new UserEquip { ID = 5, Equip = 30 });
		view.GetComponent<VarParams>().Setup(DataStorage.Units[11], new UserUnit { ID = 1, Unit = 11, MainHand = 5 });
		// The sword's delay of 1 to 1.5 seconds less a quarter gives 12 damage a second.
		Assert.Contains(": 12", view.GetComponentsInChildren<Text>().Select(t => t.text));
	}
}
