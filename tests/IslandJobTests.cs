/*
 * Drives the example game with scripted commands and reads its printed scene dumps. Play runs the
 * game, Shows splits the output at each show, and the assertions match screen text; Get and
 * Building then read the server's tables to confirm that each change reached it. The last tests
 * instead load a scene in this process, fill DataStorage by hand and switch screens directly, to
 * reach cases the seasoned player's data does not. Every test gets a fresh server and save file
 * from GameRun, and Dispose clears the static purchase switch before GameRun's cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The island (overview, buildings, production, barrels, upgrades, town hall, workers, market,
// bank, prompts) played through the example in its own process, as the seasoned player, against the
// server stand-in; then a paid purchase in-process, the one thing only a test may make succeed.
[Collection("Game")]
public class IslandJobTests : GameRun
{
	/// <summary>
	/// "captain" is both the server's seasoned account and the player the game signs in as.
	/// </summary>
	public IslandJobTests() : base("captain")
	{
	}

	public override void Dispose()
	{
		// TestPaid is static, so it is reset here in case the purchase test's setting would carry
		// into later tests.
		UM_InAppPurchaseManager.TestPaid = false;
		base.Dispose();
	}

	[Fact]
	public void TheHudShowsThePlayerAndEachButtonOpensItsScreen()
	{
		var buttons = new[] { "battle", "shield", "bank", "achiev", "achiev_old", "hero", "market", "inventory", "options", "build", "rating", "worker", "wood", "chat" };
		// Each click goes to the button by its path under ui/island, in the order of the array.
		var log = Play("show\n" + string.Concat(buttons.Select(b => "click ui/island/btn_" + b + "\n")));
		Assert.Contains("txt_name  \"Old_Salt\"\n    txt_rating  \"420\"", log);
		Assert.Contains("txt_worker_val  \"2/4\"\n    wood  slider=900 of 0..4000\n    txt_wood_val  \"900\"\n    txt_wood_max  \"max 4000\"", log);
		Assert.Contains("txt_skull_val  \"150\"", log);
		// Each opened screen prints one analytics line ending in the screen's name. The expected
		// list shows that wood and market both open the market, hero opens choice_captain and
		// build opens the town hall.
		var screens = log.Split('\n').Where(l => l.StartsWith("[analytics")).Select(l => l.Split(' ').Last());
		Assert.Equal(new[] { "choice_battle", "shields", "bank", "achiev", "achiev_old", "choice_captain", "market", "inventory", "option", "townhall", "rating", "worker", "market", "chat" }, screens);
	}

	[Fact]
	public void ATapSelectsABuildingWithItsButtonsAndWaterClearsIt()
	{
		// Shows index 1 to 3 are the three show commands; index 0 is the output before the first.
		var shows = Shows(Play("tap island/Main/building\nshow\ntap island/Port/building\nshow\ntap island/water\nshow"));
		Assert.Contains("txt_selection  \"Ратуша\"", shows[1]);
		Assert.Contains("[click ui/buildings/btn_heroes]", shows[1]);
		Assert.Contains("txt_selection  \"Порт\"", shows[2]);
		Assert.Contains("[click ui/buildings/btn_ship_box]", shows[2]);
		Assert.DoesNotContain("txt_selection", shows[3]);
	}

	[Fact]
	public void GatheringAddsABatchAndWarnsWhenTheWarehouseIsFull()
	{
		// Skulls for wood fill the warehouse first, so the sawmill's batch stays in the mine.
		var shows = Shows(Play("click ui/island/btn_wood\nclick ui/market/btn_change\nclick ui/confirm/btn_yes\nframes 20\nclick ui/market/btn_close\n" +
			"tap island/Sawmill/building/btn_gather\ntap island/Diggings/building/btn_gather\nframes 20\nshow"));
		// The sawmill's batch could not fit, so the warning appears and its gather button stays;
		// the diggings' button is gone because its batch went in.
		Assert.Contains("txt_message  \"Склад переполнен\"", shows[1]);
		Assert.Contains("txt_gold_val  \"1290\"", shows[1]);
		Assert.Contains("island/Sawmill/building/btn_gather", shows[1]);
		Assert.DoesNotContain("island/Diggings/building/btn_gather", shows[1]);
		var res = Get("user/res");
		// The server agrees with the screen: wood is at the 4000 cap with 100 left in the mine,
		// and the gold mine is empty.
		Assert.Equal(new[] { 4000, 100, 1290, 0 }, new[] { res["Wood"], res["MineWood"], res["Gold"], res["MineGold"] }.Select(x => (int)x).ToArray());
	}

	[Fact]
	public void EachBarrelGivesItsRewardOnce()
	{
		// The second tap on swimBarrel1, after the last show, checks that a collected barrel
		// cannot be tapped again.
		var shows = Shows(Play("tap island/swimBarrel1\nshow\nclick ui/garbage_reward/btn_collect\ntap island/swimBarrel2\nclick ui/garbage_reward/btn_collect\nframes 20\nshow\ntap island/swimBarrel1"));
		Assert.Contains("icon  image:wood_reward\n      txt_val  \"x150\"", shows[1]);
		Assert.Contains("txt_wood_val  \"1050\"", shows[2]);
		Assert.Contains("txt_gold_val  \"1300\"", shows[2]);
		Assert.DoesNotContain("[tap island/swimBarrel", shows[2]);
		Assert.Contains("nothing to tap at island/swimBarrel1", shows[2]);
		// 900 starting wood plus the 150 from the first barrel.
		Assert.Equal(1050, (int)Get("user/res")["Wood"]);
	}

	[Fact]
	public void InfoShowsThePanelOfTheBuildingsType()
	{
		var shows = Shows(Play("tap island/WareHouse/building\nclick ui/buildings/btn_info\nshow\nclick ui/info/btn_close\n" +
			"tap island/Sawmill/building\nclick ui/buildings/btn_info\nshow"));
		Assert.Contains("txt_level  \"Уровень 2\"", shows[1]);
		Assert.Contains("warehouse\n      txt_wood_val  \"4000\"\n      txt_stone_val  \"4000\"\n      txt_gold_val  \"4000\"", shows[1]);
		// The sawmill shows the production panel (100 per cycle, holding up to 1000) instead of
		// the warehouse panel.
		Assert.Contains("production\n      res_icon  image:wood\n      txt_val  \"100 за цикл\"\n      res_icon_capacity  image:wood\n      txt_val_capacity  \"1000\"", shows[2]);
		Assert.DoesNotContain("warehouse", shows[2]);
	}

	[Fact]
	public void AnUpgradeNeedsResourcesAndAFreeWorkerOrSkulls()
	{
		var shows = Shows(Play("tap island/Sawmill/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_upgrade\nshow\n" +
			"click ui/not_enought/btn_close\nclick ui/upgrade/btn_close\n" +
			"tap island/Inn/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_real_upgrade\n" +
			"tap island/Diggings/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_upgrade\nframes 20\n" +
			"tap island/Camp/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_upgrade\nframes 20\nshow"));
		// The sawmill's next level costs 900 wood, 720 stone and 540 gold; 20 stone are missing.
		Assert.Contains("icon  image:stone_reward\n      txt_val  \"x20\"", shows[1]);
		// A shortage of resources offers the market on the prompt's button; the worker test shows
		// that a shortage of skulls offers the bank.
		Assert.Contains("txt_bank  \"Рынок\"", shows[1]);
		// Skulls finish the inn at once; the quarry and the diggings keep both workers, so the camp waits.
		Assert.Contains("txt_skull_val  \"130\"", shows[2]);
		// 900 wood, 100 gathered by the tap on the sawmill, 400 for the diggings.
		Assert.Contains("txt_wood_val  \"600\"", shows[2]);
		// The clock under the diggings means its upgrade is running.
		Assert.Contains("[tap island/Diggings/building]\n      clock", shows[2]);
		Assert.Contains("txt_message  \"Все рабочие заняты\"", shows[2]);
		// With no free worker, the worker screen is left open at the next worker's price of 100.
		Assert.Contains("  worker\n    txt_real  \"100\"", shows[2]);
		// The server confirms that only the paid inn finished; the diggings still run and the camp
		// never started.
		Assert.Equal(2, (int)Building("Inn")["Level"]);
		Assert.True((int)Building("Diggings")["Timer"] > 0);
		Assert.Equal(0, (int)Building("Camp")["Timer"]);
	}

	[Fact]
	public void SpeedUpFinishesAnUpgradeAndCancelGivesTheCostBack()
	{
		var shows = Shows(Play("tap island/Quarry/building\nclick ui/buildings/btn_speedup\nframes 20\nshow\n" +
			"tap island/Diggings/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_upgrade\nframes 20\nshow\n" +
			"click ui/buildings/btn_cancel\nclick ui/confirm/btn_yes\nframes 20\nshow"));
		// The speed-up's skull cost is read from the analytics event printed before the first
		// show, since the test does not fix it; 150 minus that cost is what should remain.
		var skulls = 150 - int.Parse(shows[0].Split("event expense/building_speedup/ ")[1].Split('\n')[0]);
		Assert.Contains("txt_skull_val  \"" + skulls + "\"", shows[1]);
		// No clock under the quarry: the speed-up finished it.
		Assert.DoesNotContain("[tap island/Quarry/building]\n      clock", shows[1]);
		// 900 wood minus 400 for the diggings' upgrade.
		Assert.Contains("txt_wood_val  \"500\"", shows[2]);
		Assert.Contains("[click ui/buildings/btn_cancel]", shows[2]);
		// Cancelling returns the diggings' cost: wood back to 900, stone to 700.
		Assert.Contains("txt_wood_val  \"900\"", shows[3]);
		Assert.Contains("txt_stone_val  \"700\"", shows[3]);
		Assert.Equal(2, (int)Building("Quarry")["Level"]);
		Assert.Equal(0, (int)Building("Diggings")["Timer"]);
		// The server's skulls match what the HUD showed after the speed-up.
		Assert.Equal(skulls, (int)Get("user/res")["Real"]);
	}

	[Fact]
	public void TheTownHallOpensSpeedUpForARunningUpgradeAndUpgradeOtherwise()
	{
		var shows = Shows(Play("click ui/island/btn_build\nshow\nclick ui/townhall/Quarry\nshow\nclick ui/speed_up/btn_close\nclick ui/townhall/Sawmill\nshow"));
		// The quarry, still upgrading, lists level 1; a click on it opens the speed-up screen, not
		// the upgrade screen.
		Assert.Contains("Quarry  [click ui/townhall/Quarry]\n      icon  image:quarry1\n      panel\n        txt_level  \"1\"", shows[1]);
		Assert.Contains("Castle  [click ui/townhall/Castle]\n      icon  image:castle0", shows[1]);
		Assert.Contains("Barracks  [click ui/townhall/Barracks]\n      icon  image:barracks1", shows[1]);
		Assert.Matches("speed_up\n    txt_speed  \"\\d+\"", shows[2]);
		// The sawmill, at level 2 and idle, opens the upgrade screen for level 3.
		Assert.Contains("txt_level  \"Улучшение до уровня 3\"", shows[3]);
		Assert.DoesNotContain("speed_up", shows[3]);
	}

	[Fact]
	public void WorkersCostTheNextPriceUntilSkullsRunShort()
	{
		var shows = Shows(Play("click ui/island/btn_worker\nshow\nclick ui/worker/btn_skull\nframes 20\nshow\nclick ui/worker/btn_skull\nshow\nclick ui/not_enought/btn_bank\nshow"));
		// Each worker costs more than the last: 100 for the third, then 200 for the fourth.
		Assert.Contains("txt_real  \"100\"\n    txt_worker_val  \"2/4\"", shows[1]);
		Assert.Contains("txt_real  \"200\"\n    txt_worker_val  \"3/4\"", shows[2]);
		// After paying 100, 50 skulls are left, so the 200 worker is short by 150.
		Assert.Contains("icon  image:skull_reward\n      txt_val  \"x150\"", shows[3]);
		Assert.Contains("txt_bank  \"Банк\"", shows[3]);
		Assert.Contains("  bank\n    item0", shows[4]);
		var res = Get("user/res");
		// The refused second purchase left the server at 3 workers and 50 skulls.
		Assert.Equal(new[] { 3, 50 }, new[] { (int)res["Workers"], (int)res["Real"] });
	}

	[Fact]
	public void TheMarketTradesAtItsRatesUpToTheWarehouseAndRefusesWhatCannotBePaid()
	{
		var shows = Shows(Play("click ui/island/btn_wood\nshow\nclick ui/market/btn_change\nclick ui/confirm/btn_yes\nframes 20\nclick ui/market/btn_close\n" +
			"click ui/island/btn_market\nclick ui/market/give/gold\nclick ui/market/get/stone_get\nshow\nclick ui/market/btn_change\nclick ui/confirm/btn_yes\nframes 20\nclick ui/market/btn_close\n" +
			"click ui/island/btn_stone\nclick ui/market/btn_change\nclick ui/confirm/btn_yes\nframes 20\nshow"));
		// 3100 wood fill the warehouse of 4000; the skull scale prices them at 145.
		Assert.Contains("slider  slider=3100 of 0..3100\n    give_res_icon  image:skull\n    txt_slider_val  \"145\"", shows[1]);
		// Two gold a stone: all 1200 gold buy 600 stone.
		Assert.Contains("slider  slider=600 of 0..600\n    give_res_icon  image:gold\n    txt_slider_val  \"1200\"\n    bonus_res_icon  image:stone", shows[2]);
		// The third trade, stone for skulls, is refused: the first trade left 5 skulls.
		Assert.Contains("txt_message  \"Не хватает ресурсов\"", shows[3]);
		var res = Get("user/res");
		// Wood at the cap, 700 + 600 = 1300 stone, all gold spent, and 150 − 145 = 5 skulls.
		Assert.Equal(new[] { 4000, 1300, 0, 5 }, new[] { res["Wood"], res["Stone"], res["Gold"], res["Real"] }.Select(x => (int)x).ToArray());
	}

	[Fact]
	public void TheBankListsTheStoresProductsAndAnUnpaidPurchaseCreditsNothing()
	{
		var shows = Shows(Play("click ui/island/btn_bank\nclick ui/bank/item1\nframes 20\nshow"));
		// The item's name and price come from the store's product listing.
		Assert.Contains("item1  [click ui/bank/item1]\n      txt_name  \"550 Skulls\"\n      txt_buy  \"$4.99\"\n      txt_val  \"550\"", shows[1]);
		Assert.Contains("txt_skull_val  \"150\"", shows[1]);
		// TestPaid is false here, so the purchase never completes and neither the screen nor the
		// server gains skulls.
		Assert.Equal(150, (int)Get("user/res")["Real"]);
	}

	[Fact]
	public void PromptsGoBackAndOnNoNothingChanges()
	{
		var shows = Shows(Play("tap island/Quarry/building\nclick ui/buildings/btn_cancel\nshow\nclick ui/confirm/btn_close\nframes 20\nshow\n" +
			"tap island/Sawmill/building\nclick ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_upgrade\nclick ui/not_enought/btn_bank\nshow"));
		// Cancelling a running upgrade asks first.
		Assert.Contains("txt_caption  \"Подтверждение\"\n    Text  \"Отменить улучшение?\"", shows[1]);
		Assert.DoesNotContain("confirm", shows[2]);
		// Closing the prompt is a No: the quarry's clock is still there.
		Assert.Contains("[tap island/Quarry/building]\n      clock", shows[2]);
		Assert.DoesNotContain("not_enought", shows[3]);
		// The prompt's bank button leads to the market, because the shortage is in resources.
		Assert.Contains("  market\n", shows[3]);
	}

	// The store stand-in makes a purchase succeed only while a test says so; then the product's skulls
	// are credited at once and the server is asked to check the purchase, behind the waiting screen.
	[Fact]
	public void APaidPurchaseCreditsTheSkullsAndHasTheServerCheckIt()
	{
		// One frame after loading lets the new objects start before screens are switched.
		ViewLoader.Load("events EventSystem\ncamera Camera\nui ScreenManager Canvas");
		Engine.Frame();
		// Joined as DataLoader joins them: the server and player, and one handler of purchase results.
		Net.BaseUrl = "http://127.0.0.1:" + _port + "/";
		Net.DeviceId = DeviceId;
		Net.MonoObject = ScreenManager.Instance;
		DataStorage.UserRes = new UserData.UserRes { Real = 150 };
		// Removing before adding leaves exactly one handler on the static event, even if an
		// earlier test in this process added it.
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= BankItem.OnPurchaseComplete;
		UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += BankItem.OnPurchaseComplete;
		ScreenManager.Instance.SwitchScreen("bank");
		// The second bank item is bought here; the expected total shows it carries 1200 skulls.
		var item = TextRenderer.Find("ui/bank/item2").GetComponent<Button>();

		UM_InAppPurchaseManager.TestPaid = true;
		item.HostClick();
		// 150 + 1200, credited in the click itself, before any frame and before the server
		// answers.
		Assert.Equal(1350, DataStorage.UserRes.Real);
		// The waiting screen opens in the next frame and closes with the answer.
		Host.Frames(1);
		for (var i = 0; i < 300 && TextRenderer.Find("ui/waiting") != null; i++)
			Host.Frames(1);
		Assert.Null(TextRenderer.Find("ui/waiting"));
		// The server's check kept the same total, so nothing was added twice.
		Assert.Equal(1350, (int)Get("user/res")["Real"]);
	}

	// The voodoo hut's upgrade lists the units its next level unlocks.
	[Fact]
	public void TheVooDooUpgradeListsTheUnitsItUnlocks()
	{
		ViewLoader.Load("events EventSystem\nground BoxCollider\ncamera Camera CameraIsland Ground=@ground\nui ScreenManager Canvas");
		Engine.Frame();
		// Models exist for hut levels 1 and 2, and the player's hut is at level 1, so the upgrade
		// screen describes level 2.
		DataStorage.Buildings = new Dictionary<int, StaticData.BuildingModel>
		{
			{ 121, new StaticData.BuildingModel { Type = StaticData.BuildingType.VooDoo, Level = 1 } },
			{ 122, new StaticData.BuildingModel { Type = StaticData.BuildingType.VooDoo, Level = 2, Sprite = "voodoo2" } }
		};
		DataStorage.UserBuildings = new UserData.UserBuildingList();
		DataStorage.UserBuildings.Buildings.Add(new UserData.UserBuilding { Type = StaticData.BuildingType.VooDoo, Level = 1 });
		// Zombie needs a level 2 hut and appears; ghoul needs level 3 and does not.
		DataStorage.Units = new Dictionary<long, StaticData.UnitModel>
		{
			{ 30, new StaticData.UnitModel { ID = 30, Prefub = "zombie", RestrictionType = StaticData.RestrictionType.NeedVooDoo, RestrictionValue = 2 } },
			{ 31, new StaticData.UnitModel { ID = 31, Prefub = "ghoul", RestrictionType = StaticData.RestrictionType.NeedVooDoo, RestrictionValue = 3 } }
		};
		var ui = ScreenManager.Instance;
		// The screen is cloned and registered by name, so that SwitchScreen can find it; Setup
		// must run before the switch fills the view.
		var upgrade = Helper.Clone<UpgradeWindow>(ResourcesStorage.GetScreen("upgrade"), ui.transform);
		upgrade.name = "upgrade";
		ui.Add("upgrade", upgrade);
		upgrade.Setup(DataStorage.UserBuildings.Buildings[0]);
		ui.SwitchScreen("upgrade");
		var show = TextRenderer.Render();
		Assert.Contains("image:zombie", show);
		Assert.DoesNotContain("image:ghoul", show);
	}

	// Without a model for the warehouse's level, and with fewer than three objectives, the HUD still
	// shows what follows them.
	[Fact]
	public void TheHudShowsTheRestWithoutAWarehouseModelOrThreeObjectives()
	{
		ViewLoader.Load("events EventSystem\nui ScreenManager Canvas");
		Engine.Frame();
		DataStorage.UserInfo = new UserData.UserInfo { Name = "Old_Salt" };
		DataStorage.UserRes = new UserData.UserRes { Wood = 900 };
		// An empty building list gives no warehouse model, so the wood slider's range and its
		// maximum fall to 0.
		DataStorage.UserBuildings = new UserData.UserBuildingList();
		DataStorage.UserProgress = new UserData.UserProgress { Rating = 420, ObjectivesPoints = 7 };
		DataStorage.UserObjectives = new UserData.UserObjectives();
		// Only one objective is listed, where the HUD has room for three.
		DataStorage.UserObjectives.Objectives.Add(new StaticData.ObjectivesModel { Current = 1, Value = 2 });
		DataStorage.Divisions = new Dictionary<int, DivisionModel> { { 0, new DivisionModel { Icon = "div1" } } };
		DataStorage.UserPrefs = new Dictionary<string, string> { { "TutorShip", "1" }, { "TutorEquip", "1" } };
		Helper.Clone<IslandScreen>(ResourcesStorage.GetScreen("island"), ScreenManager.Instance.transform).Init();
		Engine.Frame();
		var show = TextRenderer.Render();
		// Even without caps, the HUD shows the wood held, the rating and the objective points
		// after the missing parts.
		Assert.Contains("wood  slider=0 of 0..0\n    txt_wood_val  \"900\"\n    txt_wood_max  \"max 0\"", show);
		Assert.Contains("txt_rating  \"420\"", show);
		Assert.Contains("txt_achiev_points  \"7\"", show);
	}

	// At a rate below 1 the price follows the amount to get: 3300 stone fill the warehouse.
	[Fact]
	public void TheMarketPricesARateBelowOneByTheAmountToGet()
	{
		ViewLoader.Load("events EventSystem\ncamera Camera\nui ScreenManager Canvas");
		Engine.Frame();
		DataStorage.UserRes = new UserData.UserRes { Wood = 900, Stone = 700, Gold = 1200, Real = 150 };
		// Only wood_stone is set, at 0.5, the rate below 1.
		DataStorage.Constants = new Dictionary<string, string> { { "wood_stone", "0.5" } };
		// A cap of 4000 with 700 stone held leaves room for 3300, the slider's maximum.
		DataStorage.Buildings = new Dictionary<int, StaticData.BuildingModel> { { 62, new StaticData.BuildingModel { Type = StaticData.BuildingType.WareHouse, Level = 2, CapacityWood = 4000, CapacityStone = 4000, CapacityGold = 4000 } } };
		DataStorage.UserBuildings = new UserData.UserBuildingList();
		DataStorage.UserBuildings.Buildings.Add(new UserData.UserBuilding { Type = StaticData.BuildingType.WareHouse, Level = 2 });
		ScreenManager.Instance.SwitchScreen("market");
		// Choosing wood as the resource to give brings the price for stone on screen.
		TextRenderer.Find("ui/market/give/wood").GetComponent<Toggle>().HostClick();
		Assert.Contains("slider  slider=3300 of 0..3300\n    give_res_icon  image:wood\n    txt_slider_val  \"33\"", TextRenderer.Render());
	}

	// Cells that padded a shorter list sell the units they show once the list grows.
	[Fact]
	public void ATavernCellThatPaddedAShorterListSellsItsUnitLater()
	{
		ViewLoader.Load("events EventSystem\nground BoxCollider\ncamera Camera CameraIsland Ground=@ground\nui ScreenManager Canvas");
		Engine.Frame();
		// Units 1 to 6 are inn soldiers and 7 to 9 main heroes, each at 100 gold; the empty
		// UserRes holds no gold.
		DataStorage.Units = Enumerable.Range(1, 9).ToDictionary(i => (long)i, i => new StaticData.UnitModel { ID = i, Title = "unit" + i, PriceGold = 100, UnitType = StaticData.UnitType.Hero, ShopType = i <= 6 ? StaticData.ShopType.InnSoldiers : StaticData.ShopType.MainHeroes });
		DataStorage.UserBuildings = new UserData.UserBuildingList();
		DataStorage.UserRes = new UserData.UserRes();
		var ui = ScreenManager.Instance;
		var tavern = Helper.Clone<TavernWindow>(ResourcesStorage.GetScreen("tavern"), ui.transform);
		tavern.name = "tavern";
		ui.Add("tavern", tavern);
		// The units list is shorter, so the cell named #7 only pads it and has no buy button.
		ui.SwitchScreen("tavern units");
		Assert.Null(TextRenderer.Find("ui/tavern/content/item(Clone)#7/btn_buy"));
		ui.SwitchScreen("tavern");
		// The same cell now shows a unit; with no gold, buying it opens the not-enough screen.
		TextRenderer.Find("ui/tavern/content/item(Clone)#7/btn_buy").GetComponent<Button>().HostClick();
		Assert.Equal("not_enought", ui.GetCurScreen().name);
	}

	/// <summary>
	/// Reads the server's buildings for the player and returns the first of the given type.
	/// </summary>
	private JsonNode Building(string type)
	{
		return Get("user/buildings")["Buildings"].AsArray().First(b => (string)b["Type"] == type);
	}
}
