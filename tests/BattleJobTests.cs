using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The battles (battle modes, adventure map, adventure start, PvP, placement, the fight, the
// result) played through the example in its own process, as the seasoned player, against the server
// stand-in; then the placement rules on the battle field the scenes hold.
[Collection("Game")]
public class BattleJobTests : GameRun
{
	private const string Battles = "click ui/island/btn_battle\n";
	private const string Ship = "click ui/choiсe_ship/content/item(Clone)/btn_start\nframes 150\n";
	// The first daily event (adventure 101: a pirate and a corsair) up to the choice of ship; Daily goes on with the first ship to the placement.
	private const string Event = Battles + "click ui/choice_battle/bkg_battle\nclick ui/choice_event/daily0\nclick ui/adv_info/btn_start\n";
	private const string Daily = Event + Ship;
	// A PvP search with the first ship, up to the first opponent.
	internal const string Pvp = Battles + "click ui/choice_battle/bkg_pvp\nclick ui/choice_pvp/apvp\n" + Ship;

	public BattleJobTests() : base("captain")
	{
	}

	[Fact]
	public void TheBattleModesShowProgressEventsAndWins()
	{
		var shows = Shows(Play(Battles + "show\nclick ui/choice_battle/bkg_battle\nshow\nclick ui/choice_event/btn_close\nclick ui/choice_battle/bkg_pvp\nshow"));
		// Island 3 of act 1: 2 of 20 islands done; two of three events open; 2 PvP wins.
		Assert.Contains("txt_adventure_done  \"Пройдено приключений: 10%\"", shows[1]);
		Assert.Contains("txt_battle_open  \"Открыто: 2/3\"", shows[1]);
		Assert.Contains("txt_pvp_win  \"Побед: 2\"", shows[1]);
		var events = Screen(shows[2], "choice_event");
		Assert.Contains("daily0  [click ui/choice_event/daily0]\n      ico  image:pirate\n      txt_caption  \"Налёт на обоз\"", events);
		Assert.Contains("daily1  [button off]\n      ico  image:empty\n      txt_caption  \"\"\n      txt_task_open  \"\"\n      txt_timer  \"00:59:", events);
		Assert.Contains("apvp  [click ui/choice_pvp/apvp]\n      txt_pvp_win  \"Побед: 2\"", shows[3]);
		Assert.DoesNotContain("ui/choice_pvp/arena", shows[3]);
	}

	[Fact]
	public void TheMapOpensTheInfoOfAnOpenIslandOnly()
	{
		var shows = Shows(Play(Battles + "click ui/choice_battle/bkg_adventure\nframes 100\nshow\ntap act/island4/model\nshow\ntap act/island3/model\nshow"));
		var map = Screen(shows[1], "adventure");
		Assert.Contains("road  slider=0.1 of 0..1", map);
		Assert.Contains("btn_ship1  [click ui/adventure/btn_ship1]\n      ico  image:brig\n      shadow  image:shadow", map);
		Assert.DoesNotContain("\n  adv_info\n", shows[2]);
		var info = Screen(shows[3], "adv_info");
		Assert.Contains("txt_name  \"Бухта контрабандистов\"", info);
		Assert.Equal(2, info.Split("icon  image:pirate").Length - 1);
		Assert.Contains("txt_expa_val  \"+60\"", info);
		Assert.Contains("icon  image:gold_reward\n        txt_val  \"x150\"", info);
	}

	// A normal island's second tier is the one that repeats: won at its first, island 1 opens the second, and won
	// there the map opens the second again.
	[Fact]
	public void AnIslandWonAtItsRepeatTierOpensThatTierAgain()
	{
		var shows = Shows(Play(Battles + "click ui/choice_battle/bkg_adventure\nframes 100\ntap act/island1/model\nshow\nclick ui/adv_info/btn_start\n" + Ship + "click ui/placement/btn_start\nframes 1500\nshow\n" +
			"click ui/result/btn_map\nframes 100\ntap act/island1/model\nshow"));
		Assert.Contains("txt_expa_val  \"+40\"", Screen(shows[1], "adv_info"));
		Assert.Contains("win  image:win", shows[2]);
		Assert.Contains("txt_expa_val  \"+40\"", Screen(shows[3], "adv_info"));
	}

	[Fact]
	public void AnEventStartsWithARepairedShipIntoItsBattle()
	{
		var log = Play(Event + "click ui/choiсe_ship/content/item(Clone)#2/btn_start\n" + Ship + "show");
		// The brig is under repair, so its card offers no start.
		Assert.Contains("no button to click at ui/choiсe_ship/content/item(Clone)#2/btn_start", log);
		Assert.Contains("Request: http://127.0.0.1:" + _port + "/adventure/start/101/1/1", log);
		var placement = Screen(Shows(log).Last(), "placement");
		Assert.Contains("text_enemy_name  \"Налёт на обоз\"", placement);
		Assert.Contains("txt_hp  \"180\"", placement);
		// The buff presets other than the chosen one (the second) are offered.
		Assert.Contains("btn_buff0  [click ui/placement/btn_buff0]", placement);
		Assert.Contains("btn_buff2  [click ui/placement/btn_buff2]", placement);
		Assert.DoesNotContain("btn_buff1", placement);
	}

	[Fact]
	public void APvpSearchShowsTheOpponentAndASkipCostsItsPrice()
	{
		var log = Play(Pvp + "show\nclick ui/start_pvp/btn_skip\nframes 20\nshow\n" +
			"click ui/start_pvp/btn_start\nframes 150\nshow");
		var shows = Shows(log);
		var first = Screen(shows[1], "start_pvp");
		Assert.Contains("txt_nick  \"Red_Beard\"", first);
		Assert.Contains("txt_price_val  \"50\"", first);
		Assert.Contains("captain\n      icon  image:bar_king_result", first);
		Assert.Contains("txt_nick  \"Sea_Witch\"", shows[2]);
		Assert.Equal(1150, (int)Get("user/res")["Gold"]);
		Assert.Contains("/pvpa/select/2002", log);
		var placement = Screen(shows[3], "placement");
		Assert.Contains("text_enemy_name  \"Sea_Witch\"", placement);
		Assert.Contains("text_win_medals  \"+19\"", placement);
	}

	[Fact]
	public void APvpPlacementSavesTheCellsOnceAUnitWasDragged()
	{
		// The crew stands on saved cells, so that no unit placed at random takes the cell of the drop.
		var data = Serve(player =>
		{
			foreach (var crew in player["Crew"].AsArray().Where(c => (int)c["UserShip"] == 1))
				crew["Position"] = 10 * (int)crew["CrewID"];
		});
		var log = Play(Pvp + "click ui/start_pvp/btn_start\nframes 150\n" +
			"drag archer(Clone) ground\nclick ui/placement/btn_start\nframes 2\nshow\ntap archer(Clone)#2\nframes 5\nshow");
		Directory.Delete(data, true);
		// The ground's point is the strip's first cell; the archer is crew 4.
		Assert.Contains("/crew/position/4/unit/0", log);
		Assert.Equal(3, log.Split("/crew/position/").Length - 1);
		Assert.Equal(0, (int)Get("user/crew")["Crew"].AsArray().First(c => (int)c["CrewID"] == 4)["Position"]);
		// Both crews fight: a hero, a swordsman and an archer a side.
		var shows = Shows(log);
		var battle = Screen(shows[1], "battle");
		Assert.Equal(2, battle.Split("txt_name  \"Король таверны\"").Length - 1);
		Assert.Equal(2, battle.Split("txt_name  \"Лучник\"").Length - 1);
		// The second archer, the enemy's, is tapped by its own path and marked as the hero's target.
		var targeted = shows[2].Split("[tap archer(Clone)#2]");
		Assert.DoesNotContain("ico_target", targeted[0]);
		Assert.Contains("ico_target  image:ico_target", targeted[1]);
	}

	[Fact]
	public void TheFightRunsUntilTheEnemyFallsAndEachDeathIsSent()
	{
		var log = Play(Daily + "click ui/placement/btn_start\nframes 30\nclick ui/battle/btn_ability0\ndrag ui/battle/btn_support0 ground\nshow\nframes 500\nshow");
		var battle = Screen(Shows(log)[1], "battle");
		// Whirlwind has no telegraph: a click casts it and its button waits out the cooldown.
		Assert.Matches("btn_ability0  image:whirlwind\n      cooldown  image:cooldown fill=0\\.[5-9]", battle);
		// The cannon is aimed by a drag; its charge is spent on the server.
		Assert.Matches("btn_support0  image:cannon1\n      cooldown  image:cooldown fill=0\\.[5-9]", battle);
		Assert.Contains("/adventure/support/1", log);
		Assert.Equal(2, (int)Get("user/support")["Support"][0]["Count"]);
		Assert.Contains("/adventure/kill/enemy/1055", log);
		Assert.Contains("/adventure/kill/enemy/1056", log);
		Assert.True(log.IndexOf("/adventure/kill/enemy/", StringComparison.Ordinal) < log.IndexOf("/adventure/finish", StringComparison.Ordinal));
		Assert.Contains("win  image:win", Shows(log).Last());
		// Each kill counts for the objective of killing any enemy: 4 of 10 before.
		Assert.Equal(6, (int)Get("user/objectives")["Objectives"].AsArray().First(o => (int)o["Avatar"] == 0)["Current"]);
	}

	[Fact]
	public void TheResultPaysTheEventAndHomeOpensTheEventsWithItResting()
	{
		var shows = Shows(Play(Daily + "click ui/placement/btn_start\nframes 500\nshow\nclick ui/result/btn_home\nframes 100\nshow"));
		var result = Screen(shows[1], "result");
		Assert.Contains("txt_add_expa  \"+20\"", result);
		Assert.Contains("icon  image:wood_reward\n        txt_val  \"x40\"", result);
		Assert.Contains("txt_wood  \"940\"", result);
		Assert.DoesNotContain("btn_next", result);
		Assert.Contains("daily0  [button off]\n      ico  image:empty", Screen(shows[2], "choice_event"));
		Assert.Equal(0, (int)Get("daily")["Ad1"]);
	}

	[Fact]
	public void LeavingTheFightAsksFirstAndThenCountsAsALoss()
	{
		var shows = Shows(Play(Daily + "click ui/placement/btn_start\nclick ui/battle/btn_exit\nshow\nclick ui/confirm/btn_no\nshow\n" +
			"click ui/battle/btn_exit\nclick ui/confirm/btn_yes\nframes 100\nshow"));
		Assert.Contains("Text  \"Покинуть бой? Это будет поражение.\"", Screen(shows[1], "confirm"));
		Assert.Contains("btn_exit  [click ui/battle/btn_exit]", shows[2]);
		Assert.Contains("lose  image:lose", shows[3]);
		Assert.True((long)Get("user/ships")["Ships"][0]["Timer"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds());
	}

	// Restarts the server on a copy of its data in which the seasoned player is changed; returns the copy's folder.
	private string Serve(Action<JsonNode> change)
	{
		var from = Path.Combine(AppContext.BaseDirectory, "data");
		var data = Directory.CreateTempSubdirectory().FullName;
		foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			Directory.CreateDirectory(Path.GetDirectoryName(data + f.Substring(from.Length)));
			File.Copy(f, data + f.Substring(from.Length));
		}
		var file = Path.Combine(data, "player", "seasoned.json");
		var player = JsonNode.Parse(File.ReadAllText(file));
		change(player);
		File.WriteAllText(file, player.ToJsonString());
		_server.Dispose();
		_server = new GameServer.Host(_port, FreePort(), "captain", data);
		return data;
	}

	[Fact]
	public void ASkipWithoutTheGoldForItKeepsTheOpponent()
	{
		var data = Serve(player => player["UserRes"]["Gold"] = 40);
		var shows = Shows(Play(Pvp + "click ui/start_pvp/btn_skip\nframes 20\nshow"));
		Directory.Delete(data, true);
		Assert.Contains("Net error", shows[0]);
		Assert.Contains("txt_nick  \"Red_Beard\"", shows[1]);
		Assert.Equal(40, (int)Get("user/res")["Gold"]);
	}

	// A hero with two active abilities shows two ability buttons, and the supports follow them.
	[Fact]
	public void AHeroWithTwoAbilitiesLeavesTheSupportsTheirButtons()
	{
		// The hero keeps rage and whirlwind but not berserk.
		var data = Serve(player =>
		{
			var abilities = player["HeroAbilities"].AsArray();
			abilities.Remove(abilities.First(a => (int)a["UserUnit"] == 1 && (int)a["Ability"] == 1041));
		});
		var log = Play(Daily + "click ui/placement/btn_start\nframes 30\nclick ui/battle/btn_support0\nshow");
		Directory.Delete(data, true);
		var battle = Screen(Shows(log).Last(), "battle");
		Assert.Contains("btn_ability0  [click ui/battle/btn_ability0]  image:whirlwind", battle);
		Assert.Contains("btn_ability1  [click ui/battle/btn_ability1]  image:rage", battle);
		Assert.DoesNotContain("btn_ability2", battle);
		Assert.Contains("btn_support0  [click ui/battle/btn_support0]  image:cannon1", battle);
		Assert.DoesNotContain("Exception", log);
	}

	// A placement field with a ground to drop on, and swordsmen of the given size on the given cells; drag
	// moves the ground to a point, drags the first swordsman onto it and returns the swordsman's cell.
	private static PlacementCells Field(int width, int height, int placeWidth, int size, int[] at, out Func<Vector3, int> drag)
	{
		Engine.ContentRoot = null;
		var roots = ViewLoader.Load("cells PlacementCells CellCorner=@cells/cell\n  cell Image\nground BoxCollider\ncamera Camera BattleCamera CameraRotate CameraZoom Ground=@ground\n");
		var cells = roots[0].GetComponent<PlacementCells>();
		var ground = roots[1].GetComponent<BoxCollider>();
		cells.Init(width, height, placeWidth);
		Host.Frames(1);
		var units = at.Select(cell =>
		{
			var view = Object.Instantiate(Resources.Load<GameObject>("3D/Characters/swordsman")).GetComponent<UnitView>();
			view.CanDrag = true;
			cells.PlaceUnit(cell, view.Size = size, view);
			return view;
		}).ToArray();
		drag = to =>
		{
			ground.transform.position = to;
			Host.Run("drag swordsman(Clone) ground");
			return cells.GetUnitCell(units[0]);
		};
		return cells;
	}

	// In grid mode a unit dragged onto a free cell of its own strip stays there and its cell is to be
	// saved; a drop on a taken cell or off the strip takes it back.
	[Fact]
	public void ADraggedUnitKeepsOnlyAFreeCellOfItsOwnStrip()
	{
		var cells = Field(20, 12, 4, 1, new[] { 5, 6 }, out var drag);
		// Cells run to -x by column and to -z by row from the corner: cell 6 is column 2 of row 1.
		Assert.Equal(5, drag(new Vector3(-2, 0, -1)));
		Assert.Equal(5, drag(new Vector3(-10, 0, -1)));
		Assert.False(cells.NeedStorePosition);
		Assert.Equal(7, drag(new Vector3(-3, 0, -1)));
		Assert.True(cells.NeedStorePosition);
	}

	// In grid mode both strips count their cells alike from 0 (the enemy's offset is its caller's), and
	// the centres are the strip's middle; in heap mode the player's grid is the whole field around the
	// enemy block.
	[Fact]
	public void TheRandomAndCentreCellsKeepToTheirSide()
	{
		Engine.ContentRoot = null;
		var grid = ViewLoader.Load("cells PlacementCells CellCorner=@cells/cell\n  cell Image\n")[0].GetComponent<PlacementCells>();
		var heap = ViewLoader.Load("cells PlacementCells CellCorner=@cells/cell\n  cell Image\n")[0].GetComponent<PlacementCells>();
		grid.Init(20, 12, 4);
		heap.Init(28, 20, 28);
		var draws = Enumerable.Range(0, 300).ToArray();
		Assert.All(draws.Select(_ => grid.GetEnemyRandomPlace()), c => Assert.InRange(c, 0, 47));
		Assert.All(draws.Select(_ => grid.GetPlayerRandomPlace()), c => Assert.InRange(c, 0, 47));
		// Column 2 of row 6, at every call.
		Assert.Equal(new[] { 26 }, draws.Select(_ => grid.GetEnemyCenterPlace()).Distinct());
		Assert.Equal(new[] { 26 }, draws.Select(_ => grid.GetPlayerCenterPlace()).Distinct());
		// The enemy block is columns 4..23 of rows 4..15; the player's cells lie all round it.
		var player = draws.Select(_ => heap.GetPlayerRandomPlace()).ToArray();
		Assert.All(player, c => Assert.InRange(c, 0, 28*20 - 1));
		Assert.DoesNotContain(player, c => c%28 >= 4 && c%28 < 24 && c/28 >= 4 && c/28 < 16);
		Assert.Contains(player, c => c/28 >= 16);
		Assert.Equal(new[] { 14 + 28*10 }, draws.Select(_ => heap.GetPlayerCenterPlace()).Distinct());
	}

	// In heap mode a four-cell unit dropped where part of it would lie in the enemy block goes back.
	[Fact]
	public void AFourCellUnitKeepsOutOfTheEnemyBlock()
	{
		Field(28, 20, 28, 4, new[] { 0 }, out var drag);
		// Columns 2-3 of rows 2-3 are the player's; the block starts at column 4 of row 4.
		Assert.Equal(58, drag(new Vector3(-2, 0, -2)));
		Assert.Equal(58, drag(new Vector3(-3, 0, -4)));
		Assert.Equal(58, drag(new Vector3(-5, 0, -3)));
		Assert.Equal(58, drag(new Vector3(-3, 0, -3)));
	}

	// A unit whose Animation lacks the death clip (so Awake drops it) and that has no bottom HUD updates,
	// moves, attacks and casts with its clips skipped.
	[Fact]
	public void AUnitWithoutItsAnimationOrBottomHudStillActs()
	{
		Engine.ContentRoot = null;
		var view = ViewLoader.Load("unit UnitView NavMeshAgent NavMeshObstacle Animation FxSwitcher BoxCollider m_Animations=walk,idle,attack1_0,cast\n")[0].GetComponent<UnitView>();
		var model = new StaticData.UnitModel();
		Assert.Equal(100, view.DoUpdate(100, model, new BuffList()));
		view.MoveTo(new Vector3(5, 0, 0));
		view.MoveTo(new Vector3(5, 0, 0));
		float length;
		Assert.Equal(0.3f, view.DoAttack(new System.Collections.Generic.List<BattleImpact> { new BattleImpact() }, out length));
		Assert.Equal(0f, length);
		var cast = new AbilityController(new StaticData.AbilityModel { Animation = "cast", LifeTime = 2 }, Team.PLayer);
		Assert.Equal(2f, view.PlayAbility(cast, Vector3.zero, null));
	}

	// The five arrows of the fan go out evenly on both sides of the aim, from -A/2 to A/2.
	[Fact]
	public void TheArrowFanSpreadsEvenlyAboutTheAim()
	{
		Engine.ContentRoot = null;
		var roots = ViewLoader.Load("archer ArcherView NavMeshAgent NavMeshObstacle Animation FxSwitcher BoxCollider BottomOverHud=@bottom m_Animations=dead,idle\nbottom OverHudBottom\n  shadow Image RectTransform\n  ico_target Image\narrow AmmoView\n");
		var archer = roots[0].GetComponent<UnitView>();
		var fan = new AbilityController(new StaticData.AbilityModel { Icon = "fan_of_arrows", Animation = "cast", LifeTime = 1, TelegraphAngle = 60, TelegraphSize = 10, BulletSpeed = 10 }, Team.PLayer);
		archer.PlayAbility(fan, new Vector3(0, 0, 10), roots[2].GetComponent<AmmoView>());
		var arrows = Engine.Roots.Where(r => r.name == "arrow(Clone)").Select(r => r.transform).ToArray();
		Assert.Equal(5, arrows.Length);
		// A second's wait and a second's flight, then each arrow rests at its end.
		for (var i = 0; i < 70; i++)
			archer.DoUpdate(1, new StaticData.UnitModel(), new BuffList());
		var angles = arrows.Select(a => Math.Atan2(a.position.x, a.position.z)*180/Math.PI).OrderBy(a => a).ToArray();
		Assert.All(angles.Zip(new[] { -30.0, -15, 0, 15, 30 }), p => Assert.InRange(p.First, p.Second - 0.5, p.Second + 0.5));
	}
}
