/*
 * Speed-up dialog for a building being upgraded. OnShow finds the user building whose numeric type
 * equals _showParam, along with its static model. Update recomputes the premium price every frame
 * and closes the dialog once the timer runs out. The buttons send cancel or speed-up requests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class SpeedupWindow : GuiScreen
{
    Text _price;
    UserData.UserBuilding _building;
    StaticData.BuildingModel _model;

    public SpeedupWindow()
    {
        IsOver = true;
    }
    protected override void OnStart()
    {
        base.OnStart();
        _price = GetChild<Text>("txt_speed");
    }

    void Update()
    {
        // Once the upgrade finishes, the dialog closes itself.
        if (_building.Timer <= UnixTimeStamp.TimeStamp)
        {
            _manager.MoveScreenBack();
            return;
        }

        // Price is 1 plus the remaining time scaled by SpeedUpCost over the full BuildingTime; for
        // example, 300 remaining with cost 20 and time 600 gives 1 + 10 = 11.
        int price = 1 + Mathf.RoundToInt((_building.Timer - UnixTimeStamp.TimeStamp) * _model.SpeedUpCost / (float)_model.BuildingTime);
        _price.text = price.ToString();
    }

    public override void OnShow()
    {
        base.OnShow();
        _building = DataStorage.UserBuildings.Buildings.Find(x => (int)x.Type == _showParam);
        _model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == _building.Type && x.Level == _building.Level);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_cancel")
        {
            MessagesController.ShowConfirm(StaticData.Language.Get("cancel_upgrade_confirm"), delegate
                {
                    Helper.DoComplexRequest("user/buildings/cancel/" + _building.Type, OnCompleteCancel);
                });
        }
        else if (btn.name == "btn_speed_up")
        {
            int price = 1 + Mathf.RoundToInt((_building.Timer - UnixTimeStamp.TimeStamp) * _model.SpeedUpCost / (float)_model.BuildingTime);
            // The same price is recomputed at click time and checked against Real before the
            // request is sent.
            if (DataStorage.UserRes.Real >= price)
            {
                Helper.DoComplexRequest("user/buildings/speedup/" + _building.Type, OnCompleteSpeedUp);
            }
            else
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
        }
        else
            base.OnBtnClick(btn);
    }

    /// <summary>
    /// Both answers first reset the local upgrade state and then apply any returned resources;
    /// speed-up also applies the returned building data.
    /// </summary>
    void OnCompleteCancel(utils.JSONNode answer)
    {
        _building.CancelUpgradeBuildings();

        if (answer["UserRes"] != null)
            DataStorage.UserRes.Update(answer["UserRes"]);

        _manager.MoveScreenBack();
    }

    void OnCompleteSpeedUp(utils.JSONNode answer)
    {
        _building.CancelUpgradeBuildings();

        if (answer["UserRes"] != null)
            DataStorage.UserRes.Update(answer["UserRes"]);

        if (answer["UserBuilding"] != null)
            _building.Update(answer["UserBuilding"]);

        _manager.MoveScreenBack();
    }
}
