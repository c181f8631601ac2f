using System.Collections.Generic;
using System.Threading;
using StaticData;
using UnityEngine;
using UserData;
using Xunit;

// The main tutorial, the extra tutorials, the player's name and the starting hero, played
// through the example in its own process by a player the server stand-in does not know; then the
// rules they rest on, in-process.
[Collection("Game")]
public class TutorialJobTests : GameRun
{
	private const string Player = "rookie";

	public TutorialJobTests() : base("salt", Player)
	{
	}

	// The first battle is the tutorial's; its result step saves "Island" (a battle of half a minute,
	// skipped here by saving that step the same way). The reward step saves "Recruit", so the next
	// start resumes there; two hired soldiers (beside the first hero) end the wait for recruits; the
	// last step saves "-" and gives the interface back.
	[Fact]
	public void ANewPlayerIsLedThroughTheStepsAndResumesWhereTheyWereSaved()
	{
		var first = Play("show");
		Assert.Contains("btn_start  [click ui/placement/btn_start]", first);
		Assert.Contains("txt_msg  \"Расставьте команду на палубе и начните бой.\"", first);
		Assert.Contains("\"Tutor\":\"Start\"", Get("user").ToJsonString());

		Get("tutorial/set/Reward");
		var reward = Play("show");
		Assert.Contains("txt_msg  \"Возьмите припасы для постройки базы.\"", reward);
		Assert.Contains("txt_wood_val  \"800\"", reward);
		Assert.Contains("txt_skull_val  \"50\"", reward);
		Assert.Contains("\"Tutor\":\"Recruit\"", Get("user").ToJsonString());
		Assert.StartsWith("{\"Wood\":800,\"Stone\":700,\"Gold\":1100,\"Real\":50,", Get("user/res").ToJsonString());

		var next = Play("show\nclick ui/spoken_head/dark\ntap island/Inn/building\nclick ui/buildings/btn_tavern\n" +
			"click ui/tavern/content/item(Clone)/btn_buy\nframes 30\nclick ui/tavern/content/item(Clone)/btn_buy\nframes 30\nclick ui/tavern/btn_close\nframes 30\nshow");
		var shows = Shows(next);
		Assert.Contains("txt_msg  \"Наймите солдата в таверне.\"", shows[1]);
		Assert.DoesNotContain("btn_battle", shows[1]);
		Assert.Contains("txt_msg  \"Отлично! Теперь в бой.\"", shows[2]);
		Assert.Contains("[click ui/island/btn_battle]", shows[2]);
		Assert.Contains("\"Tutor\":\"-\"", Get("user").ToJsonString());
	}

	[Fact]
	public void TheNameStepWaitsForANameAndSendsItCleaned()
	{
		Get("tutorial/set/PlayerName");
		var log = Play("show\ntype ui/player_name/edit_box\nclick ui/player_name/btn_ok\nshow\n" +
			"type ui/player_name/edit_box Captain \"Flint\" Jr\nclick ui/player_name/btn_ok\nframes 30\nshow");
		var shows = Shows(log);
		Assert.Contains("edit_box  input=\"" + Player + "\"", shows[1]);
		Assert.Contains("edit_box  input=\"\"", shows[2]);
		Assert.DoesNotContain("player_name", shows[3]);
		Assert.Contains("txt_name  \"Captain_'Flint'_Jr\"", shows[3]);
		Assert.Contains("\"Name\":\"Captain_\\u0027Flint\\u0027_Jr\"", Get("user").ToJsonString());
	}

	// Each of the three heroes can be chosen, the first battle's hero being none of them.
	[Fact]
	public void TheChosenStartingHeroIsBoughtWithItsAbilities()
	{
		Get("tutorial/set/Hero");
		var log = Play("show\nclick ui/choise_hero/btn_play_bar_king\nframes 30\nshow");
		var shows = Shows(log);
		Assert.Contains("txt_name1  \"Лучница\"", shows[1]);
		Assert.Contains("txt_msg  \"Выберите героя.\"", shows[1]);
		Assert.DoesNotContain("choise_hero", shows[2]);
		Assert.Contains("player_name", shows[2]);
		Assert.Contains("{\"ID\":2,\"Unit\":1,", Get("user/units").ToJsonString());
		Assert.Contains("{\"UserUnit\":2,\"Ability\":1011},{\"UserUnit\":2,\"Ability\":1021}", Get("user/heroabilities").ToJsonString());
	}

	// After the main tutorial the ship one shows the crew, then the supports; once done it is kept in
	// the prefs, so the next start goes on with the recruit one.
	[Fact]
	public void ExtraTutorialsFollowOneAnotherAndAreKeptInThePrefs()
	{
		Get("tutorial/set/-");
		var log = Play("show\nclick ui/spoken_head/dark\nclick ui/island/btn_hero\nclick ui/choice_captain/content/item(Clone)/btn_ship\nshow\n" +
			"click ui/spoken_head/dark\nshow\nclick ui/spoken_head/dark\nframes 30");
		var shows = Shows(log);
		Assert.Contains("txt_msg  \"Корабль готов. Нажмите на героев и выберите корабль героя, чтобы собрать команду.\"", shows[1]);
		Assert.Contains("txt_msg  \"Посадите бойцов на корабль.\"", shows[2]);
		Assert.Contains("filter_units  toggle=on", shows[2]);
		Assert.Contains("txt_msg  \"Добавьте поддержку на корабль.\"", shows[3]);
		Assert.Contains("filter_supports  toggle=on", shows[3]);
		Assert.Contains("{\"Key\":\"TutorShip\",\"Value\":\"1\"}", Get("user/prefs").ToJsonString());

		var next = Play("show\nclick ui/spoken_head/dark\nframes 30\nshow");
		shows = Shows(next);
		Assert.Contains("txt_msg  \"Больше солдат — сильнее команда.\"", shows[1]);
		Assert.DoesNotContain("spoken_head", shows[2]);
		Assert.Contains("{\"Key\":\"TutorReqruit\",\"Value\":\"1\"}", Get("user/prefs").ToJsonString());
	}

	// The reward stops at the warehouse's capacity and needs a warehouse at all; saving at the last
	// step marks the tutorial done; the ship and equipment tutorials are queued by the player's
	// state until their prefs say done, and equipping an item marks the equipment one done.
	[Fact]
	public void RewardsSavesAndExtraTutorialsFollowThePlayersState()
	{
		Net.BaseUrl = "http://127.0.0.1:9/";
		Net.MonoObject = new GameObject("net").AddComponent<Localized>();
		DataStorage.Buildings = new Dictionary<int, BuildingModel> { { 61, new BuildingModel { Type = BuildingType.WareHouse, Level = 1, CapacityWood = 1000, CapacityStone = 1000, CapacityGold = 1000 } } };
		DataStorage.UserBuildings = new UserBuildingList();
		DataStorage.UserRes = new UserRes { Wood = 900, Stone = 100 };
		var reward = JSON("{\"Wood\":500,\"Stone\":500,\"Real\":20}");
		new TutorReward(reward).DoStart();
		Assert.Equal(new[] { 900, 100, 0 }, new[] { DataStorage.UserRes.Wood, DataStorage.UserRes.Stone, DataStorage.UserRes.Real });
		DataStorage.UserBuildings.Buildings.Add(new UserBuilding { Type = BuildingType.WareHouse, Level = 1 });
		new TutorReward(reward).DoStart();
		Assert.Equal(new[] { 1000, 600, 20 }, new[] { DataStorage.UserRes.Wood, DataStorage.UserRes.Stone, DataStorage.UserRes.Real });

		DataStorage.UserInfo = new UserInfo { Tutor = "Finish" };
		var tutorial = new Tutorial();
		tutorial.Load();
		new TutorSaveProgress(null).DoStart();
		Assert.Equal("-", DataStorage.UserInfo.Tutor);
		Drain();

		DataStorage.UserPrefs = new Dictionary<string, string> { { "TutorShip", "1" } };
		DataStorage.UserShips = new UserShipsList { Ships = { new UserShip { ID = 1 } } };
		var unit = new UserUnit { ID = 3 };
		DataStorage.UserUnits = new UserUnitsList { Units = { unit } };
		DataStorage.UserInventory = new UserInventory();
		Tutorial.CheckDopTutors();
		Assert.False(tutorial.HaveDopTutors);
		var item = new UserEquip { ID = 5 };
		DataStorage.UserInventory.Inventory.Add(item);
		Tutorial.CheckDopTutors();
		Assert.True(tutorial.HaveDopTutors);
		new CmdUnitEquip(unit, item, 1).DoIt();
		Assert.True(Tutorial.IsDopTutorComplete(DopTutors.Equip));
		Assert.Equal(5, unit.MainHand);
		Drain();
	}

	private static utils.JSONNode JSON(string text)
	{
		return utils.JSON.Parse(text);
	}

	// Lets the queued requests fail against the closed port, so that no later test sends them.
	private static void Drain()
	{
		for (var i = 0; i < 400; i++)
		{
			Engine.Frame();
			CommandsQueue.DoUpdate();
			Thread.Sleep(5);
		}
	}
}
