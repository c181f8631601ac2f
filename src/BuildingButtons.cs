/*
 * Shows the action buttons for the island building the player selected, and sends each button to a
 * screen or a server request. SelectBuildings is the entry point. It stores the user building and
 * its type, looks up the static model for the current level, and chooses the visible buttons from
 * type, level, upgrade timer and owned ships. Update runs every frame. It shows the speed-up
 * button while a timer runs and recomputes the price into _remain, which OnBtnClick checks against
 * the player's Real currency. The cancel and speed-up completion handlers update stored resources
 * and buildings, then call SelectBuildings(null, None), which hides the building buttons.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class BuildingButtons : GuiScreen
{
    public BuildingButtons() { _reposition = false; }

    private UnityEngine.UI.Text _titleText;
    private Text _fps;
    private UserData.UserBuilding _currentBuilding;
    private StaticData.BuildingType _curBuildingType;
    /// <summary>
    /// This is static, so it is shared by all instances and can be read without one through
    /// SelBuildingModel.
    /// </summary>
    private static StaticData.BuildingModel _currentStaticBuildingModel;
    public UpgradeWindow UpgradeWindow;
    public ConfirmWindow ConfirmWindow;
    private BuildingButton _info;
    private BuildingButton _upgrade;
    private BuildingButton _speedup;
    private BuildingButton _cancel;
    private BuildingButton _heroes;
    private BuildingButton _armory;
    private BuildingButton _tavern;
    private BuildingButton _allUnits;
    private BuildingButton _port;
    private BuildingButton _crew;
    private BuildingButton _smithy;
    private BuildingButton _resurect;
    private BuildingButton _unitUp;
    private BuildingButton _shipBox;

    protected override void OnStart()
    {
        base.OnStart();
        

        _titleText = this.GetChild<Text>("txt_selection");
        _info = this.GetChild<BuildingButton>("btn_info");
        _upgrade = this.GetChild<BuildingButton>("btn_upgrade");
        _speedup = this.GetChild<BuildingButton>("btn_speedup");
        _cancel = this.GetChild<BuildingButton>("btn_cancel");
        _heroes = this.GetChild<BuildingButton>("btn_heroes");
        _armory = this.GetChild<BuildingButton>("btn_armory");
        _tavern = this.GetChild<BuildingButton>("btn_tavern");
        _allUnits = this.GetChild<BuildingButton>("btn_all_units");
        _port = this.GetChild<BuildingButton>("btn_port");
        _crew = this.GetChild<BuildingButton>("btn_crew");
        _smithy = this.GetChild<BuildingButton>("btn_smithy");
        _resurect = this.GetChild<BuildingButton>("btn_resurect");
        _unitUp = this.GetChild<BuildingButton>("btn_unit_up");
        _shipBox = this.GetChild<BuildingButton>("btn_ship_box");
        // Every button starts hidden until the first selection.
        DisableAllButtons();
    }

    private void Update()
    {
        // Timer is compared below with UnixTimeStamp.TimeStamp, so it holds the upgrade end time.
        // Zero means no upgrade is running.
        if (_currentBuilding != null && _currentBuilding.Timer > 0)
        {
            if(!_speedup.gameObject.activeSelf)
                _speedup.Show(true);

            // The price uses the model of the next level, which is the level being built.
            var m = GetBuildingByTypeAndLevel(_currentBuilding.Type, _currentBuilding.Level+1);
            // The remaining time is scaled by SpeedUpCost per BuildingTime, rounded, and 1 is
            // added. For example, 600 s left with SpeedUpCost 10 and BuildingTime 3600 gives
            // round(1.67) = 2, so the price is 3.
            _remain = 1 + Mathf.RoundToInt((float)((_currentBuilding.Timer - UnixTimeStamp.TimeStamp) * m.SpeedUpCost) / m.BuildingTime);
            var l = Helper.GetChild<Text>(_speedup.gameObject, "txt_title");
            l.text = _remain.ToString();
        }
        else
        {
            _speedup.Show(false);
        }

        // The fps label is looked up on the first frame that needs it.
        if (_fps == null)
            _fps = Helper.GetChild<Text>(base.gameObject, "fps");
        _frameCount++;
        _dt += Time.deltaTime;
        // Every two seconds the fps text is blanked and the frame count reset. Any time past 2 s
        // stays in _dt.
        if (_dt > 2.0f)
        {
            _fps.text = "";
            _frameCount = 0;
            _dt -= 2.0f;
        }
    }

    public static StaticData.BuildingModel SelBuildingModel { get { return _currentStaticBuildingModel; } }

    public void SelectBuildings(UserData.UserBuilding building, StaticData.BuildingType bType)
    {
        _curBuildingType = bType;
        // Upgrade and info are hidden whenever the selection changes, and are shown again below
        // only when they apply.
        if (_currentBuilding != building)
        {
            _upgrade.Show(false);
            _info.Show(false);
        }
        _currentBuilding = building;
        if (_currentBuilding != null)
        {
            // If no static model matches the type and level, the Main level 1 model is used, so
            // the title lookup always has a model.
            _currentStaticBuildingModel = GetBuildingByTypeAndLevel(_currentBuilding.Type, _currentBuilding.Level)  ?? GetBuildingByTypeAndLevel(StaticData.BuildingType.Main, 1); 

            _titleText.text = StaticData.Language.Get(_currentStaticBuildingModel.Title);
            _titleText.gameObject.SetActive(true);

            _info.Show(true);
            // Upgrade is offered only below the max level with no timer running. Speed-up and
            // cancel appear only while a timer runs.
            _upgrade.Show(!_currentBuilding.IsMaxLevel() && _currentBuilding.Timer == 0);
            _speedup.Show(_currentBuilding.Timer > 0);
            _cancel.Show(_currentBuilding.Timer > 0);

            _heroes.Show(_currentBuilding.Type == StaticData.BuildingType.Main);
            // The tavern, armory, port and smithy buttons need level above 0.
            _tavern.Show(_currentBuilding.Type == StaticData.BuildingType.Inn && _currentBuilding.Level > 0);
            _armory.Show(_currentBuilding.Type == StaticData.BuildingType.Armory && _currentBuilding.Level > 0);
            _unitUp.Show(_currentBuilding.Type == StaticData.BuildingType.VooDoo);
            _port.Show(_currentBuilding.Type == StaticData.BuildingType.Port && _currentBuilding.Level>0);
            // The ship box needs only a Port and at least one owned ship, at any building level.
            _shipBox.Show(_currentBuilding.Type == StaticData.BuildingType.Port && DataStorage.UserShips.Ships.Count > 0);
            _smithy.Show(_currentBuilding.Type == StaticData.BuildingType.Smithy && _currentBuilding.Level > 0);
            _allUnits.Show(_currentBuilding.Type == StaticData.BuildingType.Camp);
            _crew.Show(false);
        }
        else
        {
            DisableAllButtons();
            // With no user building, only the ship slots ShipPlace1..ShipPlace3 get buttons:
            // upgrade and crew, with info hidden.
            if (bType >= StaticData.BuildingType.ShipPlace1 && bType <= StaticData.BuildingType.ShipPlace3)
            {
                _info.Show(false);
                _upgrade.Show(true);
                _crew.Show(true);
            }
        }
    }

    private void DisableAllButtons()
    {
        _titleText.gameObject.SetActive(false);
        _info.Show(false);
        _upgrade.Show(false);
        _speedup.Show(false);
        _cancel.Show(false);
        _heroes.Show(false);
        _armory.Show(false);
        _tavern.Show(false);
        _allUnits.Show(false);
        _port.Show(false);
        _crew.Show(false);
        _smithy.Show(false);
        _resurect.Show(false);
        _unitUp.Show(false);
        _shipBox.Show(false);
    }

    public override void OnBtnClick(UnityEngine.UI.Button btn)
    {
        if (btn.name == "btn_upgrade")
        {
            // The ship slot index is the type minus ShipPlace1, giving 0..2, and it indexes
            // DataStorage.UserShips.Ships. The list needs an entry at that index.
            if (_curBuildingType >= StaticData.BuildingType.ShipPlace1 && _curBuildingType <= StaticData.BuildingType.ShipPlace3)
            {
                _manager.SwitchScreen("ship_up  " + DataStorage.UserShips.Ships[_curBuildingType - StaticData.BuildingType.ShipPlace1].ID);
            }
            else
            {
                _manager.SwitchScreen("upgrade");
            }
        }
        else if (btn.name == "btn_info")
        {
            
            if (_curBuildingType >= StaticData.BuildingType.ShipPlace1 && _curBuildingType <= StaticData.BuildingType.ShipPlace3)
            {
                _manager.SwitchScreen("info ship " + (_curBuildingType - StaticData.BuildingType.ShipPlace1));
            }
            else
            {
                _manager.SwitchScreen("info");
            }
        }
        else if (btn.name == "btn_cancel")
        {
            // The cancel request is sent only after the player confirms. The building type enum is
            // concatenated into the request path.
            MessagesController.ShowConfirm(StaticData.Language.Get("cancel_upgrade_confirm"), 
                () => Helper.DoComplexRequest("user/buildings/cancel/" + _curBuildingType, OnCompleteCancel));
        }
        else if (btn.name == "btn_speedup")
        {
            // _remain is the price last computed in Update for the selected building.
            if (DataStorage.UserRes.Real >= _remain)
            {
                // The command gets SelectBuildings as its callback, to refresh the buttons.
                var a = new CmdSpeedupUpgrade(_curBuildingType, _remain, SelectBuildings);
                a.DoIt();
            }
            else
            {
                // Only the fourth price, Real, is nonzero in the shortfall message.
                MessagesController.ShowNotEnoughtForPrice(0,0,0, _remain);
            }
        }
        else if (btn.name == "btn_heroes")
        {
            _manager.SwitchScreen("choice_captain logovo");
        }
        else if (btn.name == "btn_tavern")
        {
            _manager.SwitchScreen("tavern units");
        }
        else if (btn.name == "btn_resurect")
        {
            _manager.SwitchScreen("voodoo_res");
        }
        else if (btn.name == "btn_unit_up")
        {
            _manager.SwitchScreen("voodoo_units");
        }
        else if (btn.name == "btn_armory")
        {
            _manager.SwitchScreen("armory");
        }
        else if (btn.name == "btn_port")
        {
            _manager.SwitchScreen("choiсe_ship port");
        }
        else if (btn.name == "btn_ship_box")
        {
            _manager.SwitchScreen("port_ship");
        }
        else if (btn.name == "btn_smithy")
        {
            _manager.SwitchScreen("shop");
        }
        else if (btn.name == "btn_all_units")
        {
            _manager.SwitchScreen("units");
        }
        else if (btn.name == "btn_crew")
        {
            // A type below ShipPlace1, such as None after a cancel, falls back to the first ship
            // slot.
            if (_curBuildingType < StaticData.BuildingType.ShipPlace1)
            { 
                _curBuildingType = StaticData.BuildingType.ShipPlace1;
            }

            _manager.SwitchScreen("map_ship  " + DataStorage.UserShips.Ships[_curBuildingType - StaticData.BuildingType.ShipPlace1].ID);
        }
        // The base handler runs after every branch here, including those that already switched
        // screens.
        base.OnBtnClick(btn);
    }

    private void OnCompleteCancel(utils.JSONNode answer)
    {
        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }
        // The building is found by the stored selected type, not from the answer.
        var uBuilding = DataStorage.UserBuildings.Buildings.Find(x =>x.Type == _curBuildingType);
        if (uBuilding != null)
        {
            uBuilding.CancelUpgradeBuildings();
        }

        SelectBuildings(null, StaticData.BuildingType.None);
    }
    
    private void OnCompleteSpeedUp(utils.JSONNode answer)
    {
        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }
        
        var userBuilding = answer["UserBuilding"];
        if (userBuilding != null)
        {
            // The building in the answer is matched by its Type field. A missing Type becomes
            // None.
            var bType = userBuilding.GetEnum<StaticData.BuildingType>("Type", StaticData.BuildingType.None);
            var uBuilding = DataStorage.UserBuildings.Buildings.Find(x => x.Type == bType);
            if (uBuilding != null)
            {
                uBuilding.Update(userBuilding);
            }
        }

        SelectBuildings(null, StaticData.BuildingType.None);
    }

    private int _frameCount;
    private float _dt;
    private int _remain;

    private static StaticData.BuildingModel GetBuildingByTypeAndLevel(StaticData.BuildingType type, int level)
    {
        // Searches every static model in order and returns null when none has this type and level.
        return DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == type && x.Level == level);
    }
}
