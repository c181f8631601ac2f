/*
 * Shows the screen for picking a kind of battle. On each show it fills three summary lines from
 * stored user data: open dailies, PvP wins and adventure progress. Each background button opens
 * the adventures, daily events or PvP choice.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class ChoiceBattle : GuiScreen
{
    private Text _adventures;
    private Text _daily;
    private Text _wins;

    public ChoiceBattle()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _adventures= this.GetChild<Text>("txt_adventure_done");
        _daily = this.GetChild<Text>("txt_battle_open");
        _wins = this.GetChild<Text>("txt_pvp_win");
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        // Counts the nonzero daily flags Ad1..Ad3 and shows the count out of a fixed 3.
        var dailyCount = 0;
        if (DataStorage.UserDailycs.Ad1 != 0)
        {
            dailyCount++;
        }
        if (DataStorage.UserDailycs.Ad2 != 0)
        {
            dailyCount++;
        }
        if (DataStorage.UserDailycs.Ad3 != 0)
        {
            dailyCount++;
        }
        _daily.text = string.Format(StaticData.Language.Get("battle_open"), dailyCount, 3);

        var stats = DataStorage.UserStats;
        // The wins line is the sum of arena, Pvpa and siege wins.
        _wins.text = string.Format(StaticData.Language.Get("battle_pvp_win"), stats.ArenaWins + stats.PvpaWins + stats.SiegesWins);

        // Progress counts 30 per finished act plus finished islands, then shows that count over 20
        // as a truncated percentage. Act 1, island 6 gives 5, which shows as 25.
        var comlete = (DataStorage.UserProgress.Act - 1)*30 + (DataStorage.UserProgress.Island - 1);
        _adventures.text = string.Format(StaticData.Language.Get("battle_adventure_done"), (int) (comlete/20f*100f));
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "bkg_adventure")
        {
            // The spline position is reset to -1 before the adventures scene loads.
            Adventures.CameraSplineShowPos = -1;
            _manager.SwitchScreen("loading Adventures");
        }
        else if (btn.name == "bkg_battle")
        {
            _manager.SwitchScreen("choice_event");
        }
        else if (btn.name == "bkg_pvp")
        {
            _manager.SwitchScreen("choice_pvp");
        }
        else
        { 
            base.OnBtnClick(btn);
        }
    }
}
