/*
 * Reward popup for the garbage item whose Place equals the show parameter. OnShow finds that item
 * and checks the warehouse model's capacity for the item's resource type. If adding the reward to
 * the current wood, stone or gold would exceed that capacity, it shows a warning message. It then
 * displays the reward type and value. The collect button runs a collect command for the same item
 * and goes back.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Экран с наградой
/// </summary>
class GarbageRewardWindow : GuiScreen
{
    // Награда
    private RewardItem _item;

    public GarbageRewardWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _item = this.GetChild<RewardItem>("item");
    }

    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        UserData.UserGarbage garbage = DataStorage.UserGarbages.Garbages.Find(x => x.Place == _showParam);
        BuildingModel whouse = HelperDataStorage.GetBuildinModel(BuildingType.WareHouse);

        // Example: with wood capacity 1000, 900 wood held and a 150 wood reward, the total is
        // 1050, which is greater than 1000, so the warning shows. The reward is still displayed
        // and can still be collected.
        if (garbage.Type == RewardType.Wood && whouse.CapacityWood < (garbage.Value + DataStorage.UserRes.Wood))
        {
            MessagesController.ShowMessage(Language.Get("warehouse_overflow_message"), 3);
        }
        if (garbage.Type == RewardType.Stone && whouse.CapacityStone < (garbage.Value + DataStorage.UserRes.Stone))
        {
            MessagesController.ShowMessage(Language.Get("warehouse_overflow_message"), 3);
        }
        if (garbage.Type == RewardType.Gold && whouse.CapacityGold < (garbage.Value + DataStorage.UserRes.Gold))
        {
            MessagesController.ShowMessage(Language.Get("warehouse_overflow_message"), 3);
        }

        _item.Setup(garbage.Type, garbage.Value, 0);
    }

    /// <summary>
    /// По специальному клику, обрабатывается меню окон
    /// переопределяется этот метод, т.к. действия для кнопок внетри окна
    /// </summary>
    /// <param name="btn"></param>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_collect")
        {
            // The garbage entry is looked up again by the same Place here instead of being kept
            // from OnShow.
            UserData.UserGarbage garbage = DataStorage.UserGarbages.Garbages.Find(x => x.Place == _showParam);
            CmdCollectGarbage cmd = new CmdCollectGarbage(garbage);
            cmd.DoIt();

            _manager.MoveScreenBack();
        }
        else base.OnBtnClick(btn);
    }
}
