/*
 * Runs the example as the "hand" player by passing Play scripted taps, clicks, frame counts and
 * shows. The tests check the screens printed and the data read back with Get, across hiring,
 * dismissing and reviving units, equipment, the smithy, inventory, armory, voodoo potions and hero
 * talents. The player starts with 1200 gold and 150 Real, and each asserted balance is that start
 * less the purchases in its script. Expected texts are built from Lang, so they match the game's
 * strings by key. Two tests skip Play and set DataStorage and a view by hand in this process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Xunit;

// Units and their gear (tavern, units, hero lair, equipment, smithy, inventory, armory, voodoo hut, hero talents)
// played through the example in its own process, as a person would, against the server stand-in; then the
// capacity and price checks that stop a purchase before it is sent.
[Collection("Game")]
public class UnitJobTests : GameRun
{
	/// <summary>
	/// Loaded once for the class from the build output's data/lang/ru.json, keeping only its "Data"
	/// object.
	/// </summary>
	private static readonly JsonNode Lang = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "lang", "ru.json")))["Data"];

	public UnitJobTests() : base("hand")
	{
	}

	[Fact]
	public void TheTavernHiresASoldierForItsGold()
	{
		// The swordsman costs 200, so gold drops from 1200 to 1000 and the new unit is of type 12.
		var log = Play("tap island/Inn/building\nclick ui/buildings/btn_tavern\nclick ui/tavern/content/item(Clone)/btn_buy\nshow");
		Assert.Contains("txt_price  \"200\"", log);
		// string.Format fills the completion message with the unit's name, both taken from Lang.
		Assert.Contains("txt_message  \"" + string.Format((string)Lang["inn_buy_unit_complete"], Lang["unit_swordsman"]) + "\"", log);
		Assert.Contains("txt_gold_val  \"1000\"", log);
		Assert.Contains(Get("user/units")["Units"].AsArray(), u => (int)u["Unit"] == 12);
	}

	[Fact]
	public void TheUnitListShowsDetailsAndDismissesAUnit()
	{
		// Opens the details of the first unit, an archer, and dismisses it; the second show is the
		// unit list again.
		var log = Play("tap island/Camp/building\nclick ui/buildings/btn_all_units\nclick ui/units/scroller/content/item(Clone)/btn_info\nshow\n" +
			"click ui/unit_info/btn_delete\nframes 20\nshow");
		var shows = Shows(log);
		Assert.Contains("big_pic  image:archer_info", shows[1]);
		Assert.Contains("txt_expa_val  \"0/100\"", shows[1]);
		Assert.DoesNotContain("image:archer", shows[2]);
		Assert.Contains("txt_ribbon  \"" + Lang["ribbon_units"] + "\"", shows[2]);
		// Dismissing removes unit 4 from the units and also from every ship's crew.
		Assert.DoesNotContain(Get("user/units")["Units"].AsArray(), u => (int)u["ID"] == 4);
		Assert.DoesNotContain(Get("user/crew")["Crew"].AsArray(), c => (int)c["CrewID"] == 4 && (string)c["Type"] == "Unit");
	}

	[Fact]
	public void TheHeroLairBuysAndRevivesHeroesAndLeadsToTalentsTheShipAndTheSmithy()
	{
		// Buys hero #3 for gold and revives hero #2 for Real. It then opens the first hero's
		// talents, its ship and its shop, showing the list, the talents and the shop.
		var log = Play("click ui/island/btn_hero\nshow\nclick ui/choice_captain/content/item(Clone)#3/btn_buy_gold\nclick ui/choice_captain/content/item(Clone)#2/btn_resurrect\n" +
			"frames 10\nclick ui/choice_captain/content/item(Clone)/btn_lv_up\nshow\nclick ui/ability_up/btn_back\n" +
			"click ui/choice_captain/content/item(Clone)/btn_ship\nclick ui/map_ship/btn_close\nclick ui/choice_captain/content/item(Clone)/btn_shop\nshow");
		var shows = Shows(log);
		// Owned heroes first (the dead one with its revive price), then the hero on sale.
		Assert.Matches("(?s)bar_king_result.*boec_result.*btn_resurrect.*txt_real  \"5\".*lychnica_result.*btn_buy_gold.*txt_gold  \"500\"", shows[1]);
		Assert.Contains("txt_points  \"4\"", shows[2]);
		Assert.Contains("screen map_ship", log);
		Assert.Contains("hero_icon  image:bar_king_info", shows[3]);
		// The shop opened from a hero shows that hero, filtered to main-hand items.
		Assert.Contains("filter_mainhands  toggle=on", shows[3]);
		var units = Get("user/units")["Units"].AsArray();
		Assert.Contains(units, u => (int)u["Unit"] == 4);
		Assert.False((bool)units.First(u => (int)u["ID"] == 2)["Cadaver"]);
		var res = Get("user/res");
		// 1200 - 500 for the hero bought, and 150 - 5 for the revive.
		Assert.Equal(700, (int)res["Gold"]);
		Assert.Equal(145, (int)res["Real"]);
	}

	[Fact]
	public void EquipmentComesOffInTheLairAndInTheUnitDetails()
	{
		// In the lair, slot 0's list is opened and its first cell, the empty one, takes the
		// main-hand item off. In the unit details, slot 2's first cell does the same for the
		// armour.
		var log = Play("click ui/island/btn_hero\nclick ui/choice_captain/content/item(Clone)/btn_eq_item0\nshow\n" +
			"click ui/choice_captain/inventory/scroller/content/item(Clone)\nframes 10\nclick ui/choice_captain/content/item(Clone)/btn_info\n" +
			"click ui/unit_info/equip/btn_eq_item2\nclick ui/unit_info/inventory/content/item(Clone)\nframes 10\nshow");
		var shows = Shows(log);
		// The slot's list: the empty cell that takes the item off, then the free blade the hero's level allows.
		Assert.Matches("(?s)inventory.*icon  image:MainHand.*icon  image:poison_blade", shows[1]);
		// Both slots now show their empty-slot images.
		Assert.Matches("(?s)btn_eq_item0[^\n]*\n *icon  image:MainHand.*btn_eq_item2[^\n]*\n *icon  image:Armor", shows[2]);
		var hero = Get("user/units")["Units"].AsArray().First(u => (int)u["ID"] == 1);
		Assert.Equal(0, (int)hero["MainHand"]);
		Assert.Equal(0, (int)hero["Cloth"]);
	}

	[Fact]
	public void TheSmithyAsksBeforeADuplicateAndSellsIt()
	{
		// Shows the smithy with the poison blade selected, tries to buy it for Real, and shows the
		// confirm for an item already owned. It then accepts and opens the smithy's upgrade
		// screen.
		var log = Play("tap island/Smithy/building\nclick ui/buildings/btn_smithy\nshow\nclick ui/shop/btn_buy_real\nshow\nclick ui/confirm/btn_yes\nframes 20\n" +
			"click ui/shop/btn_close\ntap island/Smithy/building\nclick ui/buildings/btn_upgrade\nshow");
		var shows = Shows(log);
		// The armour that the smithy's next level unlocks.
		Assert.Contains("smithy\n      content\n        item(Clone)  toggle=off [click ui/upgrade/smithy/content/item(Clone)]\n          icon  image:leather_armor", shows[3]);
		Assert.Contains("txt_sel_name  \"" + Lang["equip_poison_blade"] + "\"", shows[1]);
		Assert.Contains("txt_real  \"20\"", shows[1]);
		Assert.Contains("\"" + Lang["confirm_buy_same_equip"] + "\"", shows[2]);
		// Afterwards there are two items of Equip 3, the one held and the one bought, and Real is
		// 150 - 20.
		Assert.Equal(2, Get("user/inventory")["Inventory"].AsArray().Count(e => (int)e["Equip"] == 3));
		Assert.Equal(130, (int)Get("user/res")["Real"]);
	}

	[Fact]
	public void TheInventorySellsAnItemAndGrows()
	{
		// Sells the first item, a wooden shield for 30 gold, then enlarges the inventory once.
		var log = Play("click ui/island/btn_inventory\nclick ui/inventory/content/item(Clone)\nshow\nclick ui/inventory/popup/btn_sell\n" +
			"click ui/confirm/btn_yes\nframes 20\nclick ui/inventory/btn_buy\nclick ui/inventory/resize/btn_yes\nframes 20\nshow");
		var shows = Shows(log);
		Assert.Contains("txt_name  \"" + Lang["equip_wooden_shield"] + "\"", shows[1]);
		Assert.Contains("txt_price  \"30\"", shows[1]);
		// One item left in 15 cells; gold is 1200 + 30 and Real is 150 - 10 for the enlargement.
		Assert.Contains("txt_capacity  \"1/15\"", shows[2]);
		var res = Get("user/res");
		Assert.Equal(1230, (int)res["Gold"]);
		Assert.Equal(140, (int)res["Real"]);
		Assert.Equal(15, (int)res["Inventory"]);
	}

	[Fact]
	public void TheArmoryUpgradesASupportOnceItsLevelAllows()
	{
		// The first visit shows the upgrade greyed at 300 gold. After a building upgrade paid in
		// Real, btn_up raises the cannon to its second model at the max level.
		var log = Play("tap island/Armory/building\nclick ui/buildings/btn_armory\nshow\nclick ui/armory/btn_close\ntap island/Armory/building\n" +
			"click ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_real_upgrade\nframes 20\ntap island/Armory/building\n" +
			"click ui/buildings/btn_armory\nclick ui/armory/btn_up\nframes 20\nshow");
		var shows = Shows(log);
		Assert.Contains("btn_up_grey\n      gold  image:gold\n      txt_price_gold  \"300\"", shows[1]);
		Assert.DoesNotContain("[click ui/armory/btn_up]", shows[1]);
		Assert.Contains("icon  image:cannon2", shows[2]);
		Assert.Contains("txt_max_level  \"" + Lang["max_level"] + "\"", shows[2]);
		Assert.Equal(2, (int)Get("user/support")["Support"][0]["Support"]);
		// 1200 - 300 for the support upgrade; the building upgrade was paid in Real.
		Assert.Equal(900, (int)Get("user/res")["Gold"]);
	}

	[Fact]
	public void TheArmoryWeighsTheFundsAgainstTheUpgradePriceItShows()
	{
		// Five hires at 200 leave 1200 - 1000 = 200 gold before the armory is opened.
		var hire = string.Concat(Enumerable.Repeat("click ui/tavern/content/item(Clone)/btn_buy\n", 5));
		var log = Play("tap island/Inn/building\nclick ui/buildings/btn_tavern\n" + hire + "click ui/tavern/btn_close\ntap island/Armory/building\n" +
			"click ui/buildings/btn_upgrade\nclick ui/upgrade/buttons/btn_real_upgrade\nframes 20\ntap island/Armory/building\n" +
			"click ui/buildings/btn_armory\nclick ui/armory/btn_up\nframes 20\nshow");
		var shows = Shows(log);
		// 200 gold covers the cannon's own 10 but not the 300 of its next level.
		Assert.Contains("not_enought", shows[1]);
		// The shortfall is 300 - 200 = 100; no armory upgrade URL is logged, and the support stays
		// at 1.
		Assert.Contains("image:gold_reward\n      txt_val  \"x100\"", shows[1]);
		Assert.DoesNotContain("armory/upgrade/", log);
		Assert.Equal(1, (int)Get("user/support")["Support"][0]["Support"]);
		Assert.Equal(200, (int)Get("user/res")["Gold"]);
	}

	// Ten cannons fill twelve cells; the harpoons, of which there are none, need nine empty ones and no
	// upgrade buttons, as nothing is selected.
	[Fact]
	public void TheArmoryGridShrinksToTheFilterAndAnEmptyFilterOffersNoUpgrade()
	{
		Engine.ContentRoot = null;
		ViewLoader.Load("events EventSystem\ncamera Camera CameraIsland\nui ScreenManager Canvas");
		Engine.Frame();
		DataStorage.Constants = new Dictionary<string, string>();
		// One armory building model at level 2, and the player's armory at level 2.
		DataStorage.Buildings = new Dictionary<int, StaticData.BuildingModel> { { 112, new StaticData.BuildingModel { ID = 112, Type = StaticData.BuildingType.Armory, Level = 2 } } };
		DataStorage.UserBuildings = new UserData.UserBuildingList();
		DataStorage.UserBuildings.Update(utils.JSON.Parse("{\"Buildings\":[{\"Type\":\"Armory\",\"Level\":2}]}"));
		// Support models come from the static support.json, keyed by ID.
		DataStorage.Supports = utils.JSON.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "static", "support.json"))).Childs
			.Select(SupportModel.FromJson).ToDictionary(x => (long)x.ID);
		DataStorage.UserSupports = new UserData.UserSupportsList();
		// Ten user supports, all of model 1, with five charges each.
		for (var i = 1; i <= 10; i++)
			DataStorage.UserSupports.Support.Add(new UserData.UserSupport { ID = i, Support = 1, Count = 5 });
		ScreenManager.Instance.SwitchScreen("armory");
		Host.Frames(1);
		// The split's length less one is the number of cells printed.
		Assert.Equal(12, TextRenderer.Render().Split("item(Clone)  toggle=").Length - 1);
		Assert.NotNull(TextRenderer.Find("ui/armory/btn_up"));

		// HostClick on the harpoon filter's Toggle, with one frame to redraw the grid.
		TextRenderer.Find("ui/armory/filters/filter_harpun").GetComponent<UnityEngine.UI.Toggle>().HostClick();
		Host.Frames(1);
		var screen = TextRenderer.Render();
		// Counted by toggle=off this time: nine unselected cells, and so no btn_up of any kind.
		Assert.Equal(9, screen.Split("item(Clone)  toggle=off").Length - 1);
		Assert.DoesNotContain("cannon1", screen);
		Assert.DoesNotContain("btn_up", screen);
	}

	[Fact]
	public void TheVoodooHutSellsPotionsUpToTheCapAndADrinkGivesExperience()
	{
		// Buys medium potions up to the cap with btn_max, taps expa1 again, and then has the third
		// unit drink two medium potions.
		var log = Play("tap island/VooDoo/building\nclick ui/buildings/btn_unit_up\nclick ui/voodoo_units/expa1\nclick ui/voodoo_units/popup_buy/btn_max\nshow\n" +
			"click ui/voodoo_units/popup_buy/btn_buy\nframes 20\nclick ui/voodoo_units/expa1\nclick ui/voodoo_units/content/item(Clone)#3/btn_flask1\n" +
			"click ui/voodoo_units/content/item(Clone)#3/btn_flask1\nframes 20\nshow");
		var shows = Shows(log);
		// Three potions for 15 Real in all, so Real ends at 150 - 15 = 135.
		Assert.Contains("txt_counter  \"3\"", shows[1]);
		Assert.Contains("txt_skull  \"15\"", shows[1]);
		// The cap is reached, so the second tap opens no purchase.
		Assert.DoesNotContain("popup_buy", shows[2]);
		// 20 + 2 x 60 experience passes the 100 of level 1: a level-2 swordsman with 40.
		Assert.Contains("txt_level  \"2\"\n        expa  slider=40 of 0..200", shows[2]);
		// Levelling changes unit 3's type to 12 and leaves it with 40 experience.
		var soldier = Get("user/units")["Units"].AsArray().First(u => (int)u["ID"] == 3);
		Assert.Equal(12, (int)soldier["Unit"]);
		Assert.Equal(40, (int)soldier["Exp"]);
		var potions = Get("user/potions")["UserPotions"];
		Assert.Equal(2, (int)potions["MediumCount"]);
		Assert.Equal(3, (int)potions["MediumBuy"]);
		Assert.Equal(135, (int)Get("user/res")["Real"]);
	}

	// The row as the voodoo hut's view holds it, without the hut that listens to its drinks.
	private const string VoodooRow = "item VooDooUpItem RectTransform\n  icon Image\n  crown Image\n  sign_death Image\n  txt_level Text\n  expa Slider\n" +
		"  txt_expa_val Text\n  btn_flask0 ButtonAnims Image\n    ico_flask0 Image\n    txt_col Text\n  btn_flask1 ButtonAnims Image\n    ico_flask1 Image\n" +
		"    txt_col Text\n  btn_flask2 ButtonAnims Image\n    ico_flask2 Image\n    txt_col Text\n  btn_improve ButtonAnims Image\n  btn_improve_grey Image\n" +
		"  btn_resurrect_gold ButtonAnims Image\n    txt_gold Text\n  btn_resurrect_scull ButtonAnims Image\n    txt_real Text\n";

	[Fact]
	public void EachPotionSizeDrunkInARowWithNoListenerCompletes()
	{
		Engine.ContentRoot = null;
		// A single VooDooUpItem row built from VoodooRow with no hut above it; it also serves as
		// Net's MonoObject.
		var item = ViewLoader.Load(VoodooRow)[0].GetComponent<VooDooUpItem>();
		Net.BaseUrl = "http://127.0.0.1:" + _port + "/";
		Net.DeviceId = DeviceId;
		Net.MonoObject = item;
		// One big potion bought for the drink; the player holds two small ones and a medium one.
		Get("voodoo/buy/3/1");
		DataStorage.Constants = new Dictionary<string, string>();
		// The local counts give each of the three flask buttons a potion to use.
		DataStorage.UserPotions = new UserData.UserPotions { SmallCount = 2, MediumCount = 1, BigCount = 1 };
		// Two unit models: 11 at level 1 with an ExpLevel of 100, and 12 at level 2 with 200.
		DataStorage.Units = new Dictionary<long, StaticData.UnitModel> { { 11, new StaticData.UnitModel { ID = 11, Level = 1, ExpLevel = 100 } }, { 12, new StaticData.UnitModel { ID = 12, Level = 2, ExpLevel = 200 } } };
		item.Setup(new UserData.UserUnit { ID = 3, Unit = 11 });
		// Console output is captured during the drinks so it can be searched for exception text;
		// finally restores it even if a click throws.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		try
		{
			item.OnFlask0Click();
			item.OnFlask1Click();
			item.OnFlask2Click();
			// Frames and CommandsQueue.DoUpdate run until the server's BigCount falls to 0, for up
			// to 1000 rounds of 5 ms, so the queued drink commands reach the server.
			for (var i = 0; i < 1000 && (int)Get("user/potions")["UserPotions"]["BigCount"] > 0; i++)
			{
				Engine.Frame();
				CommandsQueue.DoUpdate();
				Thread.Sleep(5);
			}
			Host.Frames(2);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.DoesNotContain("Exception", output.ToString());
		var potions = Get("user/potions")["UserPotions"];
		Assert.Equal(new[] { 1, 0, 0 }, new[] { (int)potions["SmallCount"], (int)potions["MediumCount"], (int)potions["BigCount"] });
	}

	[Fact]
	public void TalentsRiseOnConfirmAndComeBackOnLeavingOrReset()
	{
		// Raises a talent and leaves with back, then raises it again and pays for the level in
		// gold, and finally resets for Real.
		var log = Play("click ui/island/btn_hero\nclick ui/choice_captain/content/item(Clone)/btn_lv_up\nclick ui/ability_up/content/abilities(Clone)/btn_up\n" +
			"click ui/ability_up/btn_back\nshow\nclick ui/choice_captain/content/item(Clone)/btn_lv_up\nclick ui/ability_up/content/abilities(Clone)/btn_up\n" +
			"click ui/ability_up/btn_up_gold\nframes 20\nshow\nclick ui/ability_up/btn_up_skull\nframes 20\nshow");
		var shows = Shows(log);
		// Leaving gives back the pending points; a level costs 1 + level / 2.
		Assert.Contains("txt_lv_up_points  \"4\"", shows[1]);
		// After paying, 2 points are left and the hero is at level 3; after the reset, there are 5
		// points and level 1.
		Assert.Matches("txt_points  \"2\"(?s).*txt_level  \"3\"", shows[2]);
		Assert.Matches("txt_points  \"5\"(?s).*txt_level  \"1\"", shows[3]);
		// The reset leaves Talents at 5 on the server, keeps ability 1011 and costs 5 Real.
		Assert.Equal(5, (int)Get("user/units")["Units"][0]["Talents"]);
		Assert.Contains(Get("user/heroabilities")["HeroAbilities"].AsArray(), h => (int)h["UserUnit"] == 1 && (int)h["Ability"] == 1011);
		Assert.Equal(145, (int)Get("user/res")["Real"]);
	}

	[Fact]
	public void AFullCampAndTooFewCrystalsStopAPurchaseBeforeItIsSent()
	{
		// Six hires, a confirmed Real purchase in the smithy, then four enlargements.
		var buy = string.Concat(Enumerable.Repeat("click ui/tavern/content/item(Clone)/btn_buy\n", 6));
		var grow = "click ui/inventory/btn_buy\nclick ui/inventory/resize/btn_yes\n";
		var log = Play("tap island/Inn/building\nclick ui/buildings/btn_tavern\n" + buy + "show\nclick ui/tavern/btn_close\n" +
			"tap island/Smithy/building\nclick ui/buildings/btn_smithy\nclick ui/shop/btn_buy_real\nclick ui/confirm/btn_yes\nclick ui/shop/btn_close\n" +
			"click ui/island/btn_inventory\n" + grow + grow + grow + grow + "show");
		var shows = Shows(log);
		// Eight soldiers fill the camp; the sixth hire is refused with no charge.
		Assert.Contains("txt_message  \"" + Lang["inn_overflow_message"] + "\"", shows[1]);
		Assert.Equal(8, Get("user/units")["Units"].AsArray().Count(u => (int)u["Unit"] > 9));
		// Enlarging costs 10, 20, 40, then 80 crystals, of which 60 are left.
		Assert.Contains("not_enought", shows[2]);
		// 150 - 20 - 10 - 20 - 40 = 60 Real left, so the fourth enlargement's 80 asks for x20
		// more.
		Assert.Contains("txt_val  \"x20\"", shows[2]);
		var res = Get("user/res");
		// Gold is 1200 less five hires of 200, and the inventory grew from 10 to 25 in three steps
		// of 5.
		Assert.Equal(200, (int)res["Gold"]);
		Assert.Equal(60, (int)res["Real"]);
		Assert.Equal(25, (int)res["Inventory"]);
	}
}
