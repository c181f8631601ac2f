/*
 * Each test runs the commands against the shared static storages, which the constructor resets to
 * known values first, with requests sent to a port where they fail. A test either calls DoIt to
 * apply a change locally and then uses Fail to wait for the request to fail and let CommandsQueue
 * handle it, or feeds OnComplete a hand-written answer without sending any request. xUnit builds a
 * new instance for each test, so the unit, garbage and achievement fields start fresh every time.
 */
using System.Collections.Generic;
using System.Threading;
using StaticData;
using UnityEngine;
using UserData;
using utils;
using Xunit;

// The commands change the player's state at once, give it back when the server fails, and take
// the rest from its answer.
[Collection("Game")]
public class CommandTests
{
    /// <summary>
    /// Exp 10 is the baseline. Drinking the big potion takes it to 60 through the PotionsBigExp
    /// constant of 50, and the undo must bring it back to 10.
    /// </summary>
    private readonly UserUnit _unit = new UserUnit { ID = 7, Unit = 3, Exp = 10 };
    /// <summary>
    /// The same instance is placed in UserGarbages below, so the undo is checked to put back this
    /// very object, not an equal copy.
    /// </summary>
    private readonly UserGarbage _garbage = new UserGarbage { Place = 2, Type = RewardType.Wood, Value = 40 };
    /// <summary>
    /// Achievement 1 matches AchievModel 1, whose RewardReal of 5 and RewardExp of 8 show up in
    /// Real and in Experience.
    /// </summary>
    private readonly UserAchiev _achiev = new UserAchiev { Achievement = 1 };

    public CommandTests()
    {
        // Nothing listens on this loopback port, so every request fails.
        Net.BaseUrl = "http://127.0.0.1:9/";
        Net.MonoObject = new GameObject("net").AddComponent<Localized>();
        // The options register with the saver, so a saver exists before Options.Instance is used.
        new Saver();
        // "ru" is the value the failed language change must restore.
        Options.Instance.Lang = "ru";
        DataStorage.Constants = new Dictionary<string, string>
        {
            { "PotionsMediumPrice", "4" }, { "ToolsSmallPrice", "5" }, { "PotionsBigExp", "50" }
        };
        // Each resource starts at 100 so the gains and losses read directly. Workers 1 becomes 2
        // after the worker purchase.
        DataStorage.UserRes = new UserRes { Wood = 100, Stone = 100, Gold = 100, Real = 100, Workers = 1 };
        DataStorage.UserInfo = new UserInfo();
        // One big potion, so the drink has one to use up (1 to 0 and back).
        DataStorage.UserPotions = new UserPotions { BigCount = 1 };
        DataStorage.UserTools = new UserPotions();
        DataStorage.UserUnits = new UserUnitsList();
        DataStorage.UserHeroAbilities = new UserHeroAbilities();
        DataStorage.UserInventory = new UserInventory();
        DataStorage.UserGarbages = new UserGarbages { Garbages = { _garbage } };
        // Two ships, so the adventure test can pass the second one and check that the battle is
        // given 1 for it rather than its ID 12.
        DataStorage.UserShips = new UserShipsList { Ships = { new UserShip { ID = 11 }, new UserShip { ID = 12 } } };
        DataStorage.Units = new Dictionary<long, UnitModel> { { 3, new UnitModel { ID = 3, PriceGold = 10, Title = "boec" } } };
        DataStorage.Achievements = new Dictionary<int, AchievModel> { { 1, new AchievModel { ID = 1, RewardReal = 5, RewardExp = 8 } } };
    }

    [Fact]
    public void EveryQueuedChangeIsGivenBackWhenTheServerFails()
    {
        // Order matters here: only the first command's request is waited on, and the queue drops
        // the rest when it fails.
        var cmds = new NetCommand[]
        {
            new CmdBuyWorker(30), new CmdBuyEquip(new EquipModel { ID = 5, StoneCost = 20, GoldCost = 7 }),
            new CmdBuyUnits(3, false, null), new CmdBuyExpPotions(2, 3), new CmdBuyToolBox(1, 2),
            new CmdDrinkExpPotion(_unit, 3, null), new CmdCollectGarbage(_garbage), new CmdAchievReward(_achiev),
            new CmdChangeLang("en", null)
        };
        // DoIt changes the storages at once; the asserts below run with no frames in between.
        foreach (var cmd in cmds)
            cmd.DoIt();

        // Wood 140 is 100 plus the garbage's 40. Real 63 is 100, less the worker's 30 and three
        // medium potions at 4, plus the achievement's 5.
        var res = DataStorage.UserRes;
        // Equipment pays only its first positive cost (stone here), as the shop checks.
        Assert.Equal(new[] { 140, 80, 80, 100 - 30 - 12 + 5 }, new[] { res.Wood, res.Stone, res.Gold, res.Real });
        Assert.Equal(2, res.Workers);
        Assert.Equal(new[] { 3, 3, 0 }, new[] { DataStorage.UserPotions.MediumCount, DataStorage.UserPotions.MediumBuy, DataStorage.UserPotions.BigCount });
        Assert.Equal(new[] { 2, 2 }, new[] { DataStorage.UserTools.SmallCount, DataStorage.UserTools.SmallBuy });
        Assert.Equal(60, _unit.Exp);
        Assert.Empty(DataStorage.UserGarbages.Garbages);
        Assert.True(_achiev.Done);
        Assert.Equal(8, DataStorage.UserInfo.Experience);
        Assert.Equal("en", Options.Instance.Lang);

        // The first command fails; the queue drops the others, which undo themselves too.
        Fail(cmds[0]);

        // Every value is back at its constructor baseline, the purchases and rewards alike.
        Assert.Equal(new[] { 100, 100, 100, 100 }, new[] { res.Wood, res.Stone, res.Gold, res.Real });
        Assert.Equal(1, res.Workers);
        Assert.Equal(new[] { 0, 0, 1 }, new[] { DataStorage.UserPotions.MediumCount, DataStorage.UserPotions.MediumBuy, DataStorage.UserPotions.BigCount });
        Assert.Equal(new[] { 0, 0 }, new[] { DataStorage.UserTools.SmallCount, DataStorage.UserTools.SmallBuy });
        Assert.Equal(10, _unit.Exp);
        Assert.Same(_garbage, Assert.Single(DataStorage.UserGarbages.Garbages));
        Assert.False(_achiev.Done);
        Assert.Equal(0, DataStorage.UserInfo.Experience);
        Assert.Equal("ru", Options.Instance.Lang);
    }

    [Fact]
    public void AnswersBringWhatOnlyTheServerKnows()
    {
        UnitModel bought = null;
        // OnComplete is called without DoIt, so only the answer's effects are checked. The
        // callback receives the static model of unit 3.
        new CmdBuyUnits(3, false, m => bought = m).OnComplete(JSON.Parse(
            "{\"Unit\":{\"ID\":21,\"Unit\":3},\"HeroAbilities\":[{\"UserUnit\":21,\"Ability\":4}]}"));
        Assert.Equal(3, bought.ID);
        Assert.Equal(21, Assert.Single(DataStorage.UserUnits.Units).ID);
        Assert.Equal(4, Assert.Single(DataStorage.UserHeroAbilities.HeroAbilities).Ability);

        new CmdBuyEquip(new EquipModel { ID = 5 }).OnComplete(JSON.Parse("{\"UserEquip\":{\"ID\":9,\"Equip\":5}}"));
        Assert.Equal(9, Assert.Single(DataStorage.UserInventory.Inventory).ID);

        var done = false;
        // The answer overwrites Unit and Exp on the caller's own _unit instance, and the callback
        // runs.
        new CmdDrinkExpPotion(_unit, 1, () => done = true).OnComplete(JSON.Parse("{\"UserUnit\":{\"ID\":7,\"Unit\":4,\"Exp\":5}}"));
        Assert.True(done);
        Assert.Equal(new[] { 4, 5 }, new[] { _unit.Unit, _unit.Exp });

        // The buy limits run out at a timer only the server sets.
        new CmdBuyExpPotions(1, 1).OnComplete(JSON.Parse("{\"UserPotions\":{\"SmallCount\":1,\"SmallBuy\":1,\"SmallTimer\":99}}"));
        Assert.Equal(99, DataStorage.UserPotions.SmallTimer);

        // The answer's UserRes sets Wood to 130 regardless of the local value.
        new CmdCollectGarbage(_garbage).OnComplete(JSON.Parse("{\"UserRes\":{\"Wood\":130}}"));
        Assert.Equal(130, DataStorage.UserRes.Wood);

        JSONNode result = null;
        var answer = JSON.Parse("{\"UserRes\":{},\"Exp\":12}");
        // The finish command passes the whole answer node to its callback unchanged.
        new CmdBattleFinish("adventure", a => result = a).OnComplete(answer);
        Assert.Same(answer, result);
    }

    [Fact]
    public void AdventureStartHandsTheBattleItsShipAndMission()
    {
        // Non-null values, so the test can see the adventure start clearing them.
        BattleScreensManager.PvpCrew = new JSONClass();
        BattleScreensManager.Arena = new JSONClass();
        var cmd = new CmdAdventureStart(DataStorage.UserShips.Ships[1], 6);
        cmd.DoIt();
        Assert.Equal(1, BattleScreensManager.UserShip);
        Assert.Equal(6, BattleScreensManager.AdventureId);
        Assert.Null(BattleScreensManager.PvpCrew);
        Assert.Null(BattleScreensManager.Arena);

        // Nothing is taken back: the battle simply does not load.
        Fail(cmd);
        Assert.Equal(6, BattleScreensManager.AdventureId);
    }

    [Fact]
    public void ASpeedupToTheTopLevelIsGivenBackWhenTheServerFails()
    {
        DataStorage.Buildings = new Dictionary<int, BuildingModel>
        {
            { 1, new BuildingModel { ID = 1, Type = BuildingType.Sawmill, Level = 1 } },
            { 2, new BuildingModel { ID = 2, Type = BuildingType.Sawmill, Level = 2 } }
        };
        // Timer 500 at level 1. The speedup for 30 Real finishes the upgrade at once: level 2,
        // timer 0, Real 70.
        var sawmill = new UserBuilding { Type = BuildingType.Sawmill, Level = 1, Timer = 500 };
        DataStorage.UserBuildings = new UserBuildingList { Buildings = { sawmill } };
        // No tutorial is loaded, so none is running.
        new Tutorial();
        // Counts callback calls. After DoIt and the failed request it stands at 2.
        var changed = 0;
        var cmd = new CmdSpeedupUpgrade(BuildingType.Sawmill, 30, (b, t) => changed++);
        cmd.DoIt();
        Assert.Equal(new[] { 2, 0, 70 }, new[] { sawmill.Level, sawmill.Timer, DataStorage.UserRes.Real });

        Fail(cmd);
        Assert.Equal(new[] { 1, 500, 100, 2 }, new[] { sawmill.Level, sawmill.Timer, DataStorage.UserRes.Real, changed });
    }

    // Runs frames until the request has failed, then lets the queue handle the failure.
    private static void Fail(NetCommand cmd)
    {
        // Limited to 1000 rounds of a frame and a 5 ms sleep, so a request that never fails ends
        // at the assert instead of hanging.
        for (var i = 0; i < 1000 && !cmd.IsFailed; i++)
        {
            Engine.Frame();
            Thread.Sleep(5);
        }
        Assert.True(cmd.IsFailed);
        // The undo happens here; until the queue updates, the failed command's changes stay in
        // place.
        CommandsQueue.DoUpdate();
    }
}
