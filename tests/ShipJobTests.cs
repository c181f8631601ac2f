/*
 * Runs the example as the "captain" player by passing Play scripted lines of taps, clicks, frame
 * counts and "show" commands. The output is split with Shows, and the tests check both the printed
 * screens and the player's data read back with Get. Shows keeps the output before the first "show"
 * at index 0, so shows[1] is the first screen printed, and Screen cuts one named screen out of
 * such a text. Port opens the port, while Card has no line break and each use finishes it with a
 * "#n" choice and a button path. One test instead builds a single ship card in this process from
 * ShipCard and sets DataStorage by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The ships (buy, crew, repair, revive, toolboxes and supports, talents, sell, skins) played through
// the example in its own process, as the seasoned player, against the server stand-in: each with more
// than one item and a harmless mistake the game's code checks for.
[Collection("Game")]
public class ShipJobTests : GameRun
{
	// The port's list as the island opens it: the two own ships, then the offers by gold price.
	private const string Port = "tap island/Port/building\nclick ui/buildings/btn_port\n";
	/// <summary>
	/// With no trailing newline, every use appends "#n" and/or a button path to pick the card and
	/// the control on it.
	/// </summary>
	private const string Card = "click ui/choiсe_ship/content/item(Clone)";

	/// <summary>
	/// The "captain" player's data supplies the two starting ships, 1200 gold and 150 skulls that
	/// the numbers below count from.
	/// </summary>
	public ShipJobTests() : base("captain")
	{
	}

	[Fact]
	public void AShipBoughtForSkullsTakesTheFreeBerthAndAFourthFindsNone()
	{
		// Card #5 costs more gold than is held, so not_enought opens and is closed. Card #3 is
		// then bought for skulls, and card #4's build afterwards adds no ship.
		var shows = Shows(Play(Port + Card + "#5/btn_build\nshow\nclick ui/not_enought/btn_close\n" + Card + "#3/btn_buy_real\nframes 30\n" +
			Card + "#4/btn_build\nframes 30\nshow\nclick ui/choiсe_ship/btn_close\nshow"));
		// A refused purchase is logged with its status and full URL, so the port is part of the
		// match.
		Assert.Contains("Net error: 400 Bad Request http://127.0.0.1:" + _port + "/port/buy/1/1/", shows[1]);
		// 5000 gold asked, 1200 held.
		Assert.Contains("image:gold_reward\n      txt_val  \"x3800\"", shows[1]);
		// The new ship's model appears at berth ship2. Skulls drop from 150 to 130 while gold
		// stays at 1200, so the ship was paid in skulls only.
		Assert.Contains("[tap island/ship2/sloop(Clone)]", shows[3]);
		Assert.Contains("txt_skull_val  \"130\"", shows[3]);
		Assert.Contains("txt_gold_val  \"1200\"", shows[3]);
		// The two own ships plus the one bought for skulls.
		Assert.Equal(3, Get("user/ships")["Ships"].AsArray().Count);
	}

	// The port's card as its view holds it.
	private const string ShipCard = "item ShipItem RectTransform\n  txt_name Text\n  shadow Image\n    txt_level Text\n  expa Slider\n    txt_expa_val Text\n" +
		"  sign_death Image\n  icon Image\n  txt_capacity_count Text\n  txt_capacity_hold Text\n  txt_support_count Text\n  cadaver Image\n" +
		"    txt_repair_timer Text\n  btn_resurrect ButtonAnims\n    txt_real Text\n  lv_up_points ButtonAnims\n    txt_lv_up_points Text\n" +
		"  btn_start_grey Image\n  btn_start ButtonAnims\n  btn_crew ButtonAnims\n  btn_build ButtonAnims\n    txt_gold Text\n  btn_buy_real ButtonAnims\n" +
		"    txt_real Text\n  captain CrewItem\n    icon Image\n    shadow Image\n    txt_level Text\n";

	// With one ship name, held by the one ship owned, an offer still gets a card.
	[Fact]
	public void AnOfferIsShownWhenEveryShipNameIsTaken()
	{
		Engine.ContentRoot = null;
		var card = ViewLoader.Load(ShipCard)[0].GetComponent<ShipItem>();
		// One ship name in all, already used by the one owned ship, leaves no free name for the
		// offer.
		DataStorage.Constants = new Dictionary<string, string> { { "ShipsNamesCount", "1" } };
		DataStorage.UserShips = new UserData.UserShipsList { Ships = { new UserData.UserShip { ID = 1, Ship = 1, Name = 1 } } };
		// Setup runs on a task with a 30-second wait, so that if it never returns, the test fails
		// instead of hanging.
		var offer = Task.Run(() => card.Setup(new StaticData.ShipModel { ID = 2, GoldCost = 2000, RealCost = 150 }));
		Assert.True(offer.Wait(TimeSpan.FromSeconds(30)));
		// The card shows the offer's GoldCost in txt_gold.
		Assert.Contains("txt_gold  \"2000\"", TextRenderer.Render());
	}

	[Fact]
	public void CrewGoesToTheReserveAndBackAndLockedSlotsTakeNothing()
	{
		// The script takes a soldier off to the reserve, taps locked slot 6, and puts the reserve
		// soldier back. It then sends the captain to the reserve and back to the captain slot,
		// with a show after each move.
		var shows = Shows(Play(Port + Card + "/btn_crew\nclick ui/map_ship/crew/crew_item(Clone)\nshow\n" +
			"click ui/map_ship/crew/crew_item(Clone)#6\nclick ui/map_ship/scroller/reserve/reserve_item(Clone)\nshow\n" +
			"click ui/map_ship/capitan\nshow\nclick ui/map_ship/scroller/reserve/reserve_item(Clone)\nshow"));
		// With filter_units on, the reserve lists units, and the soldier just taken off is its
		// first item.
		var ship = Screen(shows[1], "map_ship");
		Assert.Contains("filter_units  toggle=on", ship);
		Assert.Contains("reserve_item(Clone)  [click ui/map_ship/scroller/reserve/reserve_item(Clone)]\n          icon  image:swordsman", ship);
		// Capacity 3 + 1 bought: slot 4 is open, 5 to 8 are locked, and a tap on one sends nothing.
		Assert.Contains("#4]\n        txt_level  \"\"\n      crew_item(Clone)  [click ui/map_ship/crew/crew_item(Clone)#5]\n        txt_level  \"\"\n        locked", ship);
		// Splitting on the crew URL and skipping the first piece counts the crew requests in this
		// part of the output: exactly one.
		Assert.Single(shows[1].Split("Request: http://127.0.0.1:" + _port + "/crew/").Skip(1));
		Assert.Contains("crew_item(Clone)  [click ui/map_ship/crew/crew_item(Clone)#2]\n        icon  image:swordsman", Screen(shows[2], "map_ship"));
		Assert.Contains("reserve_item(Clone)  [click ui/map_ship/scroller/reserve/reserve_item(Clone)]\n          icon  image:bar_king", Screen(shows[3], "map_ship"));
		Assert.Contains("capitan  [click ui/map_ship/capitan]\n      icon  image:bar_king_result", Screen(shows[4], "map_ship"));
		// The unit crew of ship 1 after all the moves, in ID order.
		var crew = Get("user/crew")["Crew"].AsArray().Where(c => (int)c["UserShip"] == 1 && (string)c["Type"] == "Unit").Select(c => (int)c["CrewID"]);
		Assert.Equal(new[] { 1, 3, 4 }, crew.OrderBy(x => x));
	}

	[Fact]
	public void ARepairCostsSkullsForTheTimeLeftAndNeedsThem()
	{
		// Opens ship1's upgrade screen, shows it, taps resurrect, waits 30 frames and shows again.
		const string Repair = "tap island/ship1/building\nclick ui/buildings/btn_upgrade\nshow\nclick ui/ship_up/ship/btn_resurrect\nframes 30\nshow";
		// The frigate takes all 150 skulls first.
		var broke = Shows(Play(Port + Card + "#5/btn_buy_real\nframes 30\nclick ui/choiсe_ship/btn_close\n" + Repair));
		// With every skull spent on the frigate, the repair is refused with a message and the
		// resurrect button stays.
		Assert.Contains("txt_message  \"Не хватает ресурсов\"", broke[2]);
		Assert.Contains("[click ui/ship_up/ship/btn_resurrect]", broke[2]);
		// 100 skulls bought from the store; about 600 s left at 5 skulls a 300 s: 1 + 10 or a little less.
		Get("pay/google/skulls0/token");
		// Closing after the repair adds a third show.
		var shows = Shows(Play(Repair + "\nclick ui/ship_up/btn_close\nshow"));
		Assert.Contains("txt_repair_timer  \"Ремонт: 00:0", shows[1]);
		// The price is read from the txt_real under btn_resurrect. The timer keeps running until
		// this show, which is why the assert takes a range.
		var price = int.Parse(Regex.Match(shows[1], "btn_resurrect  \\[click ui/ship_up/ship/btn_resurrect\\]\n        txt_real  \"(\\d+)\"").Groups[1].Value);
		Assert.InRange(price, 9, 11);
		// After the repair the button is gone, and once the screen is closed the skulls read 100
		// less the price paid.
		Assert.DoesNotContain("btn_resurrect", shows[2]);
		Assert.Contains("txt_skull_val  \"" + (100 - price) + "\"", shows[3]);
		// The second ship in the server's list is back to a Timer of 0.
		Assert.Equal(0, (int)Get("user/ships")["Ships"][1]["Timer"]);
	}

	[Fact]
	public void ADeadCaptainRevivesForGoldOrSkullsWhenTheyAreThere()
	{
		// The frigate is bought for skulls first, then the crew of card #2, whose captain is dead,
		// is opened.
		var shows = Shows(Play(Port + Card + "#5/btn_buy_real\nframes 30\n" + Card + "#2/btn_crew\nshow\n" +
			"click ui/map_ship/capitan/btn_resurrect\nshow\nclick ui/not_enought/btn_close\nclick ui/map_ship/capitan\nshow\n" +
			"click ui/map_ship/popup_resurrect_crew/btn_resurrect_gold\nframes 30\nshow"));
		// Reviving for skulls costs 5; with none left, not_enought asks for x5, and tapping the
		// captain opens a popup that offers gold instead.
		Assert.Contains("btn_resurrect  [click ui/map_ship/capitan/btn_resurrect]\n        txt_val  \"5\"", shows[1]);
		// The frigate took all 150 skulls.
		Assert.Contains("image:skull_reward\n      txt_val  \"x5\"", shows[2]);
		Assert.Contains("btn_resurrect_gold  [click ui/map_ship/popup_resurrect_crew/btn_resurrect_gold]\n        txt_gold  \"100\"", shows[3]);
		// After paying 100 gold, the revive button is gone, Cadaver is false, and gold reads 1200
		// - 100 = 1100.
		Assert.DoesNotContain("capitan/btn_resurrect", shows[4]);
		Assert.False((bool)Get("user/units")["Units"][1]["Cadaver"]);
		Assert.Equal(1100, (int)Get("user/res")["Gold"]);
	}

	[Fact]
	public void ToolboxesAreBoughtUpToTheCapAndRaiseTheShipAndSupportsRecharge()
	{
		// btn_max then btn_plus asks for more than the cap, yet the counter stays at 5. After
		// buying, tapping expa0 again opens no popup. btn_up3, btn_up1 and btn_up1 apply boxes to
		// the first ship, the last tap coming at the top level.
		var shows = Shows(Play("tap island/Port/building\nclick ui/buildings/btn_ship_box\nclick ui/port_ship/expa0\nclick ui/port_ship/popup_buy/btn_max\n" +
			"click ui/port_ship/popup_buy/btn_plus\nshow\nclick ui/port_ship/popup_buy/btn_buy\nframes 30\nclick ui/port_ship/expa0\n" +
			"click ui/port_ship/content/item(Clone)/btn_up3\nframes 30\nclick ui/port_ship/content/item(Clone)/btn_up1\nframes 30\n" +
			"click ui/port_ship/content/item(Clone)/btn_up1\nshow\nclick ui/port_ship/btn_close\n" + Port + Card + "/btn_crew\n" +
			"click ui/map_ship/supports/support_item(Clone)/support_border\nshow\nclick ui/map_ship/popup_support_charge/btn_charge_gold\nframes 30\nshow"));
		Assert.Contains("txt_counter  \"5\"", shows[1]);
		Assert.Contains("txt_skull  \"250\"", shows[1]);
		var boxes = Screen(shows[2], "port_ship");
		Assert.DoesNotContain("popup_buy", boxes);
		Assert.Contains("txt_timer  \"2", boxes);
		// 40 + 150 + 20 passes level 2's 200; level 3 is the last and shows its skin.
		Assert.Contains("txt_level  \"3\"\n        expa  slider=10 of 0..300", boxes);
		Assert.Contains("icon  image:sloop_gold", boxes);
		// The berth swaps the whole model for the new skin's.
		Assert.Contains("[tap island/ship0/sloop_gold(Clone)]", shows[4]);
		Assert.DoesNotContain("island/ship0/sloop(Clone)", shows[4]);
		// The tap at level 3 gives the maximum-level message.
		Assert.Contains("txt_message  \"Достигнут максимальный уровень\"", shows[2]);
		Assert.Contains("txt_gold_val  \"950\"", shows[2]);
		// Charging the support costs 20 gold; afterwards its level reads 5/5 and the server's
		// Count is 5.
		Assert.Contains("btn_charge_gold  [click ui/map_ship/popup_support_charge/btn_charge_gold]\n        gold  image:gold\n        txt_gold  \"20\"", shows[3]);
		Assert.Contains("icon  image:cannon1\n        txt_level  \"5/5\"", shows[4]);
		Assert.Equal(5, (int)Get("user/support")["Support"][0]["Count"]);
		Assert.Equal(5, (int)Get("port/tools")["UserTools"]["SmallCount"]);
	}

	[Fact]
	public void TalentsResetForSkullsAndArePaidForPointByPoint()
	{
		// Levels the ship for gold and shows, levels it for skulls and shows, and raises ability 0
		// and shows. It then lowers that ability, raises ability 3, levels for gold and shows, and
		// finally closes and opens the port to show its cards.
		var shows = Shows(Play("tap island/ship0/building\nclick ui/buildings/btn_upgrade\nclick ui/ship_up/btn_up_gold\nshow\n" +
			"click ui/ship_up/btn_up_skull\nframes 30\nshow\nclick ui/ship_up/abilities0/btn_up\nshow\nclick ui/ship_up/abilities0/btn_down\n" +
			"click ui/ship_up/abilities3/btn_up\nclick ui/ship_up/btn_up_gold\nframes 30\nshow\nclick ui/ship_up/btn_close\n" + Port + "show"));
		// One point left is too few for the next level of any (2 each).
		Assert.DoesNotContain("[click ui/ship_up/abilities", shows[1]);
		Assert.Contains("txt_points  \"3\"", shows[2]);
		Assert.Contains("txt_points  \"1\"", shows[3]);
		Assert.Contains("[click ui/ship_up/abilities0/btn_down]", shows[3]);
		Assert.Contains("txt_level  \"1\"\n      txt_val  \"101\"", shows[4]);
		var ship = Get("user/ships")["Ships"][0];
		// Ship 0's Talents, Capacity and Hold as the server holds them once the points are spent.
		Assert.Equal(new[] { 1, 0, 1 }, new[] { (int)ship["Talents"], (int)ship["Capacity"], (int)ship["Hold"] });
		// 150 skulls less 5.
		Assert.Equal(145, (int)Get("user/res")["Real"]);
		// The reset sent ship 1's soldiers ashore and left ship 2's crew aboard.
		Assert.Contains("txt_capacity_hold  \"0/3\"", shows[5]);
		Assert.Contains("txt_capacity_hold  \"1/5\"", shows[5]);
	}

	[Fact]
	public void TheInfoWindowOpensSkinsAndSellsAllButTheLastShip()
	{
		// Opens ship1's skins and closes them, then sells ship1 after the confirm. It then tries
		// to sell ship0, the one left, and finally shows the Main building's info.
		var shows = Shows(Play("tap island/ship1/building\nclick ui/buildings/btn_info\nclick ui/info/ship/btn_skin\nshow\nclick ui/ship_skins/btn_close\n" +
			"tap island/ship1/building\nclick ui/buildings/btn_info\nclick ui/info/ship/btn_sell\nshow\nclick ui/confirm/btn_yes\nframes 30\nshow\n" +
			"tap island/ship0/building\nclick ui/buildings/btn_info\nclick ui/info/ship/btn_sell\nclick ui/confirm/btn_yes\nframes 30\nshow\n" +
			"click ui/info/btn_close\ntap island/Main/building\nclick ui/buildings/btn_info\nshow"));
		Assert.Contains("[click ui/ship_skins/btn_close]", shows[1]);
		Assert.Contains("Text  \"Продать корабль?\"", shows[2]);
		// Half of the brig's 2000 gold.
		Assert.Contains("txt_gold_val  \"2200\"", shows[3]);
		Assert.DoesNotContain("island/ship1/", shows[3]);
		// Selling the last ship is answered with a 400, and its sloop stays at berth ship0 as the
		// only ship.
		Assert.Contains("Net error: 400 Bad Request http://127.0.0.1:" + _port + "/port/sell/1", shows[3]);
		Assert.Contains("[tap island/ship0/sloop(Clone)]", shows[4]);
		Assert.Single(Get("user/ships")["Ships"].AsArray());
		// Only a berth's info offers them.
		Assert.Contains("txt_name  \"Ратуша\"", Screen(shows[5], "info"));
		Assert.DoesNotContain("btn_s", Screen(shows[5], "info"));
	}
}
