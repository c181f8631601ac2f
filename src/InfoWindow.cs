/*
 * Building info screen. Setup stores the building model. OnShow then hides every right-hand panel,
 * fills the shared image, title, description and level, and enables one panel chosen by building
 * type. The port and main-building panels list pooled rows cloned from hidden samples, which are
 * reused across shows while extra rows are hidden. Update keeps the scroller sized to the last row
 * and refreshes the production time label every frame. Selling a ship goes through a confirm
 * dialog and a server request, then removes the ship and its crew locally and calls
 * OnUserShipsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class InfoWindow : GuiScreen
{
    /// <summary>
    /// Setup sets this, and OnShow and Update read it, so Setup must run before the screen is
    /// shown.
    /// </summary>
    StaticData.BuildingModel _building;
    /// <summary>
    /// The row pools only grow, up to the longest list shown; rows beyond the current list are
    /// hidden rather than removed.
    /// </summary>
    readonly List<InfoPortItem> _portItems = new List<InfoPortItem>();
    readonly List<BuildingItem> _buildingItems = new List<BuildingItem>();

    Text _level;
    Text _desc;

    /// <summary>
    /// Hidden templates that new rows are cloned from.
    /// </summary>
    InfoPortItem _portSample;
    /// <summary>
    /// The last filled row, which Update uses to size the scroll content.
    /// </summary>
    InfoPortItem _lastPortItem;

    GameObject _sampleBuildingItem;
    GameObject _lastBuildingItem;

    public Text BuildingInfoName;
    public GameObject WareHouse;
    public GameObject Production;
    public GameObject Ship;
    public GameObject Port;
    public GameObject Logovo;
    public GameObject Camp;
    public Image InfoImage;

    /// <summary>
    /// Maps the three production building types to their resource icon names; other types have no
    /// entry.
    /// </summary>
    readonly Dictionary<StaticData.BuildingType, string> _resourcesIcons = new Dictionary<StaticData.BuildingType, string>();

    /// <summary>
    /// Called after a sold ship has been removed from local data.
    /// </summary>
    public Action OnUserShipsChanged;


    public InfoWindow()
    {
        IsOver = true;

    }

    protected override void OnStart()
    {
        base.OnStart();
        _level = GetChild<Text>("txt_level");
        _desc = GetChild<Text>("txt_desc");
        _resourcesIcons[StaticData.BuildingType.Diggings] = "gold";
        _resourcesIcons[StaticData.BuildingType.Quarry] = "stone";
        _resourcesIcons[StaticData.BuildingType.Sawmill] = "wood";

        // Port and Logovo are enabled here while their samples are looked up and hidden; OnShow
        // hides both panels again through HideAllRightWindows.
        Port.SetActive(true);
        _portSample = Helper.GetChild<InfoPortItem>(Port, "ship_item");
        _portSample.gameObject.SetActive(false);

        Logovo.SetActive(true);
        _sampleBuildingItem = Helper.GetChild<BuildingItem>(Logovo, "item").gameObject;
        _sampleBuildingItem.SetActive(false);
    }

    /// <summary>
    /// Base handling runs first for every button. Sell opens a confirmation; any other button
    /// closes this screen, and the skin button also opens the skin screen for the ship in
    /// _showParam.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        base.OnBtnClick(btn);
        if (btn.name == "btn_sell")
        {
            MessagesController.ShowConfirm(StaticData.Language.Get("confirm_sell_ship"), OnSellShip);
        }
        else
        {
            _manager.MoveScreenBack();
            if (btn.name == "btn_skin")
            {
                _manager.SwitchScreen("ship_skins  " + _showParam);
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        // Map dragging is turned off while this screen is open.
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        HideAllRightWindows();
        // Relies on _building having been set by Setup.
        InfoImage.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _building.Sprite);
        BuildingInfoName.text = StaticData.Language.Get(_building.Title);
        _desc.text = StaticData.Language.Get(_building.Description);
        _level.text = string.Format(StaticData.Language.Get("building_level"), _building.Level);

        // At most one panel is enabled by type; for any other type, the ship panel shows only when
        // the show tag is "ship", and otherwise no panel shows.
        if (_building.Type == StaticData.BuildingType.WareHouse)
        {
            ShowResources();
        }
        else if (_building.Type == StaticData.BuildingType.Sawmill
            || _building.Type == StaticData.BuildingType.Diggings
            || _building.Type == StaticData.BuildingType.Quarry)
        {
            ShowProduction();
        }
        else if (_building.Type == StaticData.BuildingType.Main)
        {
            ShowLogovo();
        }
        else if (_building.Type == StaticData.BuildingType.Camp)
        {
            ShowCamp();
        }
        else if (_building.Type == StaticData.BuildingType.Port)
        {
            ShowPort();
        }
        else if (_showTag == "ship")
        {
            Ship.SetActive(true);
        }
    }

    /// <summary>
    /// All panels are hidden first so that a panel from a previously shown building does not stay
    /// visible.
    /// </summary>
    void HideAllRightWindows()
    {
        WareHouse.SetActive(false);
        Production.SetActive(false);
        Ship.SetActive(false);
        Port.SetActive(false);
        Logovo.SetActive(false);
        Camp.SetActive(false);
    }

    public void Setup(StaticData.BuildingModel building)
    {
        _building = building;
    }


    void ShowResources()
    {
        WareHouse.SetActive(true);
        Helper.GetChild<Text>(WareHouse, "txt_gold_val").text = _building.CapacityGold.ToString();
        Helper.GetChild<Text>(WareHouse, "txt_stone_val").text = _building.CapacityStone.ToString();
        Helper.GetChild<Text>(WareHouse, "txt_wood_val").text = _building.CapacityWood.ToString();
    }

    /// <summary>
    /// Only called for Sawmill, Diggings and Quarry, the types that have an entry in
    /// _resourcesIcons.
    /// </summary>
    void ShowProduction()
    {
        Production.SetActive(true);
        Helper.GetChild<Text>(Production, "txt_val").text = string.Format(StaticData.Language.Get("production_info"), _building.ProductionAmount);
        Helper.GetChild<Image>(Production, "res_icon").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_building.Type]);
        Helper.GetChild<Image>(Production, "res_icon_capacity").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_building.Type]);
        if (_building.Type == StaticData.BuildingType.Sawmill)
        {
            Helper.GetChild<Text>(Production, "txt_val_capacity").text = _building.CapacityWood.ToString();
            // The time label shows the stored resource timer plus one ProductionPeriod, formatted
            // by GetDottedTimeSpan; Update rewrites the same label each frame.
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.WoodTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == StaticData.BuildingType.Quarry)
        {
            Helper.GetChild<Text>(Production, "txt_val_capacity").text = _building.CapacityStone.ToString();
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.StoneTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == StaticData.BuildingType.Diggings)
        {
            Helper.GetChild<Text>(Production, "txt_val_capacity").text = _building.CapacityGold.ToString();
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.GoldTimer + _building.ProductionPeriod);
        }
    }

    void ShowCamp()
    {
        Camp.SetActive(true);
        Helper.GetChild<Text>(Camp, "txt_val").text = _building.CapacityUnits.ToString();
    }

    /// <summary>
    /// Fills one row per user ship and grows the pool when there are more ships than rows.
    /// </summary>
    void ShowPort()
    {
        Port.SetActive(true);
        int idx = 0;
        foreach (UserData.UserShip us in DataStorage.UserShips.Ships)
        {
            StaticData.ShipModel sModel = DataStorage.Ships[us.Ship];
            if (idx >= _portItems.Count)
            {
                // The sample is enabled only for the clone call and hidden again, so it never
                // appears as a row itself.
                _portSample.gameObject.SetActive(true);
                InfoPortItem item = Helper.Clone<InfoPortItem>(_portSample.gameObject);
                _portItems.Add(item);
                _portSample.gameObject.SetActive(false);
            }
            _portItems[idx].gameObject.SetActive(true);
            _portItems[idx].Setup(sModel);
            _lastPortItem = _portItems[idx];
            idx++;
        }
        // Rows left over from a longer earlier list are hidden.
        while (idx < _portItems.Count)
            _portItems[idx++].gameObject.SetActive(false);
    }

    void ShowLogovo()
    {
        Logovo.SetActive(true);

        // The sample stays enabled while clones are made in the loop and is hidden after it.
        _sampleBuildingItem.SetActive(true);

        int idx = 0;
        foreach (UserData.UserBuilding building in DataStorage.UserBuildings.Buildings)
        {
            // Looks up the static model for the building's current type and level; if none
            // matches, Setup receives null.
            StaticData.BuildingModel model = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == building.Type && x.Level == building.Level);

            BuildingItem item;
            if (idx >= _buildingItems.Count)
            {
                item = Helper.Clone<BuildingItem>(_sampleBuildingItem);
                _buildingItems.Add(item);
            }
            else
            {
                item = _buildingItems[idx];
            }
            // Kept so Update can size the scroller to the last filled row.
            _lastBuildingItem = item.gameObject;
            item.Setup(model);
            item.gameObject.SetActive(true);
            idx++;
        }
        _sampleBuildingItem.SetActive(false);
        for (; idx < _buildingItems.Count; idx++)
            _buildingItems[idx].gameObject.SetActive(false);
    }

    /// <summary>
    /// _showParam is used as the ship's index in the user's ship list.
    /// </summary>
    void OnSellShip()
    {
        UserData.UserShip ship = DataStorage.UserShips.Ships[_showParam];
        Helper.DoComplexRequest("port/sell/" + ship.ID, OnComplete);
    }

    /// <summary>
    /// Handles the server answer: applies any returned resources, then drops the crew on that ship
    /// and the ship itself.
    /// </summary>
    void OnComplete(utils.JSONNode answer)
    {
        if (answer["UserRes"] != null)
            DataStorage.UserRes.Update(answer["UserRes"]);

        // The ship is read before RemoveAt so its ID is still available for removing its crew.
        UserData.UserShip ship = DataStorage.UserShips.Ships[_showParam];
        DataStorage.UserCrew.Crew.RemoveAll(x => x.UserShip == ship.ID);
        DataStorage.UserShips.Ships.RemoveAt(_showParam);
        OnUserShipsChanged();
        _manager.MoveScreenBack();
    }

    /// <summary>
    /// The scroller is resized every frame for whichever list panel is active.
    /// </summary>
    void Update()
    {
        if (Port.activeSelf && _lastPortItem != null)
            _lastPortItem.gameObject.ResizeScrollerContext(true);
        if (Logovo.activeSelf)
            _lastBuildingItem.ResizeScrollerContext(true);

        // Only production types match here, so their time label keeps updating while the window is
        // open.
        if (_building.Type == StaticData.BuildingType.Sawmill)
        {
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.WoodTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == StaticData.BuildingType.Quarry)
        {
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.StoneTimer + _building.ProductionPeriod);
        }
        else if (_building.Type == StaticData.BuildingType.Diggings)
        {
            Helper.GetChild<Text>(Production, "txt_val_time").text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserRes.GoldTimer + _building.ProductionPeriod);
        }
    }
}
