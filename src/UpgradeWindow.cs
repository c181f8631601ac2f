/*
 * Previews the next level of a building, or of a ship when the screen's tag is "ship", and sends
 * the upgrade request. OnStart caches the template items, detail popups and buttons of each
 * per-type panel. Setup, or a nonzero _showParam in OnShow, resolves the current and next
 * BuildingModel. OnShow fills the shared header and then exactly one type-specific panel. The
 * upgrade buttons pass through CheckRestrictions and then either send a port request, whose JSON
 * answer OnCompleteCmd applies, or run CmdUpgradeBuilding. List panels reuse pooled clones of a
 * hidden sample item, and Update sizes each visible scroller to its last filled item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UserData;
using Object = UnityEngine.Object;

// ReSharper disable CheckNamespace
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable InconsistentNaming

internal class UpgradeWindow : GuiScreen
{
    /// <summary>
    /// Pool of InnInfoItem clones for the VooDoo panel. Entries survive between showings, and
    /// surplus ones are only deactivated, never destroyed; the other item lists below follow the
    /// same rule.
    /// </summary>
    private readonly List<InnInfoItem> _voodooItems = new List<InnInfoItem>();

    private readonly List<InnInfoItem> _innItems = new List<InnInfoItem>();
    private readonly List<ArmoryItem> _armoryItems = new List<ArmoryItem>();

    private readonly List<SmithyItem> _smithyItems = new List<SmithyItem>();
    private readonly List<BuildingItem> _buildingItems = new List<BuildingItem>();

    private readonly List<InfoPortItem> _portItems = new List<InfoPortItem>();
    private UserBuilding _building;

    /// <summary>
    /// Icon name under GUI/Resources for each building type, read only by ShowProduction. The types
    /// that reach that method (Diggings, Sawmill, Quarry) are all filled in OnStart.
    /// </summary>
    private readonly Dictionary<BuildingType, string> _resourcesIcons =
        new Dictionary<BuildingType, string>();

    /// <summary>
    /// Static model for the building's current level. It is read by every panel to compute gains
    /// and by OnShow's switch, so it must be non-null once _newModel is set.
    /// </summary>
    private BuildingModel _curModel;

    private UnityEngine.GameObject _voodooSample;
    private UnityEngine.GameObject _innSample;
    public Image BuildingsImage;

    public Text BuildingLevelText;

    public UpgradeButtons UpgradeButtons;
    public Text UpgradeTimeText;

    public GameObject WareHouse;
    public GameObject VooDoo;
    public GameObject Production;
    public GameObject Ship;
    public GameObject Port;
    public GameObject Logovo;
    public GameObject Camp;

    public GameObject Armory;
    private UnityEngine.GameObject _sampleArmoryItem;
    /// <summary>
    /// Last ArmoryItem filled by ShowArmory. Update uses it to size the scroll content; it keeps
    /// its old value when a showing fills no items.
    /// </summary>
    private UnityEngine.GameObject _lastArmoryItem;

    private VarParams _armoryParams;
    private CrewItem _armorySummon;

    public GameObject Smithy;
    private UnityEngine.GameObject _sampleSmithyItem;
    private UnityEngine.GameObject _lastSmithyItem;

    private VarParams _smithyParams;
    private AbilityItem _smithyAbility;
    private CrewItem _smithyHero;
    
    private UnityEngine.GameObject _sampleBuildingItem;
    private UnityEngine.GameObject _lastBuildingItem;


    public GameObject Inn;
    private InfoPortItem _portSample;
    private InfoPortItem _lastPortItem;

    /// <summary>
    /// Model for the next level. A null value means the building is at its maximum level and makes
    /// OnShow close the window.
    /// </summary>
    private BuildingModel _newModel;

    private UnityEngine.UI.Image _grayUpgrade;
    private UnityEngine.UI.Image _grayRealUpgrade;
    private UnityEngine.UI.Image _needLogovo;
    private UnityEngine.UI.Text _restriction;

    private ButtonAnims _btnUpgrade;
    private ButtonAnims _btnRealUpgrade;

    /// <summary>
    /// Both callbacks are invoked without a null check, so an owner must assign them before an
    /// upgrade answer arrives.
    /// </summary>
    public Action OnUserShipsChanged;
    public Action<UserBuilding, BuildingType> OnBuildingChanged;

    public UpgradeWindow()
    {
        IsOver = true;
    }

    /// <summary>
    /// Each panel is switched on while its children are looked up; OnShow hides them all again
    /// through HideAllRightWindows before it shows one.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        _resourcesIcons[BuildingType.Armory] = "canon";
        _resourcesIcons[BuildingType.Diggings] = "gold";
        _resourcesIcons[BuildingType.Quarry] = "stone";
        _resourcesIcons[BuildingType.Inn] = "stone";

        _resourcesIcons[BuildingType.Sawmill] = "wood";
        _resourcesIcons[BuildingType.Smithy] = "wood";
        _resourcesIcons[BuildingType.Camp] = "wood";

        VooDoo.SetActive(true);
        _voodooSample = Helper.GetChild<UnityEngine.RectTransform>(VooDoo, "item").gameObject;
        Inn.SetActive(true);
        _innSample = Helper.GetChild<UnityEngine.RectTransform>(Inn, "item").gameObject;

        Armory.SetActive(true);
        _sampleArmoryItem = Helper.GetChild<ArmoryItem>(Armory, "item").gameObject;
        _armoryParams = Helper.GetChild<VarParams>(Armory, "params");
        _armorySummon = Helper.GetChild<CrewItem>(Armory, "btn_summon");
        var armoryPopup = Helper.GetChild<UnityEngine.UI.Button>(Armory, "btn_armory_popup");
        // The armory and smithy popup buttons share OnBtnClick, where the name "btn_armory_popup"
        // closes both detail popups at once.
        _buttons.Add(new xButton(OnBtnClick, armoryPopup));
        _sampleArmoryItem.SetActive(false);

        Logovo.SetActive(true);
        _sampleBuildingItem = Helper.GetChild<BuildingItem>(Logovo, "item").gameObject;
        _sampleBuildingItem.SetActive(false);

        Smithy.SetActive(true);
        _sampleSmithyItem = Helper.GetChild<SmithyItem>(Smithy, "item").gameObject;
        _smithyParams = Helper.GetChild<VarParams>(Smithy, "params");
        _smithyAbility = Helper.GetChild<AbilityItem>(Smithy, "btn_ability");
        _smithyHero = Helper.GetChild<CrewItem>(Smithy, "avatar");

        armoryPopup = Helper.GetChild<UnityEngine.UI.Button>(Smithy, "btn_armory_popup");
        _buttons.Add(new xButton(OnBtnClick, armoryPopup));

        _sampleSmithyItem.SetActive(false);

        Port.SetActive(true);
        _portSample = Helper.GetChild<InfoPortItem>(Port, "ship_item");
        _portSample.gameObject.SetActive(false);

        _grayUpgrade = GetChild<UnityEngine.UI.Image>("btn_upgrade_grey");
        _grayRealUpgrade = GetChild<UnityEngine.UI.Image>("btn_real_upgrade_grey");
        _needLogovo = GetChild<UnityEngine.UI.Image>("logovo_shadow");

        _btnUpgrade = GetChild<ButtonAnims>("btn_upgrade");
        _btnRealUpgrade = GetChild<ButtonAnims>("btn_real_upgrade");
        _restriction = GetChild<UnityEngine.UI.Text>("txt_logovo");
    }

    /// <summary>
    /// Finds both models by a linear search over all static buildings that match type and level.
    /// For a level 3 Sawmill, _curModel is the level 3 entry and _newModel the level 4 entry, or
    /// null if none exists. A null building leaves both models as they were.
    /// </summary>
    public void Setup(UserBuilding building)
    {
        _building = building;
        if (_building != null)
        {
            _curModel =
                DataStorage.Buildings.Values.FirstOrDefault(
                    x => x.Type == _building.Type && x.Level == _building.Level);
            _newModel =
                DataStorage.Buildings.Values.FirstOrDefault(
                    x => x.Type == _building.Type && x.Level == _building.Level + 1);
        }
    }

    private void HideAllRightWindows()
    {
        WareHouse.SetActive(false);
        VooDoo.SetActive(false);
        Production.SetActive(false);
        Ship.SetActive(false);
        Port.SetActive(false);
        Logovo.SetActive(false);
        Camp.SetActive(false);
        Armory.SetActive(false);
        Smithy.SetActive(false);
        Inn.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        // Turns off island camera dragging while this window is open.
        UnityEngine.Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        // A nonzero _showParam is read as an integer BuildingType and replaces whatever building
        // Setup received; zero keeps it.
        if (_showParam != 0)
        {
            Setup(DataStorage.UserBuildings.Buildings.Find(x => (int)x.Type == _showParam));
        }
        // At maximum level there is nothing to preview, so the window closes and shows a short
        // message.
        if (_newModel == null)
        {
            Close();
            MessagesController.ShowMessage(Language.Get("max_building_level"), 3);
            return;
        }
        BuildingsImage.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _newModel.Sprite);
        GetChild<Text>("txt_title").text = Language.Get(_newModel.Title);
        // Greys the window when the next level needs a higher town hall. Example: TawnHallLevel 5
        // against a town hall at level 4 gives greyOn true, which hides both real buttons and
        // shows the grey copies and the shadow.
        var greyOn = _newModel.TawnHallLevel > DataStorage.UserBuildings.GetTawnhallLevel();
        _grayUpgrade.gameObject.SetActive(greyOn);
        _grayRealUpgrade.gameObject.SetActive(greyOn);
        _needLogovo.gameObject.SetActive(greyOn);
        _btnUpgrade.gameObject.SetActive(!greyOn);
        _btnRealUpgrade.gameObject.SetActive(!greyOn);


        _restriction.text = Language.Get("not_enought_tawnhall_level");
        // Every panel is hidden first so that only the one chosen by the switch below is visible;
        // a type with no case leaves all panels hidden.
        HideAllRightWindows();
        BuildingLevelText.text = string.Format(Language.Get("upgrade_window_title"), _newModel.Level);
        UpgradeTimeText.text = UnixTimeStamp.GetReadable(_newModel.BuildingTime);

        UpgradeButtons.Setup(_newModel);

        switch (_curModel.Type)
        {
            case BuildingType.WareHouse:
                ShowResources();
                break;
            case BuildingType.VooDoo:
                ShowVooDoo();
                break;
            case BuildingType.Inn:
                ShowInn();
                break;
            case BuildingType.Diggings:
            case BuildingType.Sawmill:
            case BuildingType.Quarry:
                ShowProduction();
                break;
            case BuildingType.Main:
                ShowLogovo();
                break;
            case BuildingType.Camp:
                ShowCamp();
                break;
            case BuildingType.Port:
                ShowPort();
                break;
            case BuildingType.Armory:
                ShowArmory();
                break;
            case BuildingType.Smithy:
                ShowSmithy();
                break;
        }
    }

    /// <summary>
    /// Applies the server answer to a port upgrade. Each section (resources, building, ship) is
    /// applied only if present. The ship is found by using _showParam as an index, the same way
    /// Upgrade chose it. The window closes at the end in every case.
    /// </summary>
    private void OnCompleteCmd(utils.JSONNode answer)
    {
        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }
        if (answer["UserBuilding"] != null)
        {
            var type = answer["UserBuilding"].GetEnum("Type", BuildingType.None);
            var ub = DataStorage.UserBuildings.Buildings.FirstOrDefault(x => x.Type == type);

            if (ub != null)
            {
                ub.Update(answer["UserBuilding"]);
                OnBuildingChanged(ub,ub.Type);
            }

            // An Armory answer also triggers a refresh of the user's support data.
            if (type == BuildingType.Armory)
            {
                new CmdUserRefreshSupport().DoIt();
            }
        }
        if (answer["UserShip"] != null)
        {
            var ship = DataStorage.UserShips.Ships[_showParam];
            ship.Update(answer["UserShip"]);
            OnUserShipsChanged();
        }
        Close();
    }

    /// <summary>
    /// Relays the result of CmdUpgradeBuilding to the owner's OnBuildingChanged.
    /// </summary>
    private void OnCompleteUpgrade(UserBuilding building,BuildingType type)
    {
        OnBuildingChanged(building,type);
    }

    /// <summary>
    /// Routes clicks by GameObject name; any other name falls through to the base screen handler.
    /// </summary>
    public override void OnBtnClick(UnityEngine.UI.Button btn)
    {
        if (btn.gameObject.name == "btn_upgrade")
        {
            Upgrade(false);
        }else if (btn.gameObject.name == "btn_real_upgrade")
        {
            Upgrade(true);
        }else if (btn.gameObject.name == "btn_armory_popup")
        {
            _armoryParams.transform.parent.gameObject.SetActive(false);
            _smithyParams.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows a message and returns false.
    /// Workers: with 2 buildings whose Timer &gt; 0 and Workers = 2, busy 2 &gt;= 2 fails, and when
    /// Workers is under 4 the "worker" screen opens as well. Paying with the real currency skips
    /// the worker check, and ships are never checked for workers.
    /// </summary>
    private bool CheckRestrictions(bool real)
    {
        if (_showTag != "ship" && !real)
        {
            var busy = DataStorage.UserBuildings.Buildings.Count(x => x.Timer > 0);
            if (busy >= DataStorage.UserRes.Workers)
            {
                MessagesController.ShowMessage(
                           string.Format(Language.Get("not_enough_workers")), 3);
                if (DataStorage.UserRes.Workers < 4)
                {
                    _manager.SwitchScreen("worker");
                }
                return false;
            }
        }

        if (_showTag != "ship")
        {
            // Assumes the user owns a Main building; its level is compared with the next model's
            // TawnHallLevel.
            var townHall = DataStorage.UserBuildings.Buildings.Find(x => x.Type == BuildingType.Main);
            if (_newModel.TawnHallLevel > townHall.Level)
            {
                MessagesController.ShowMessage(
                           string.Format(Language.Get("not_enought_tawnhall_level")), 3);

                return false;
            }
        }

        if (_showTag == "ship")
        {
            // For ships, the same TawnHallLevel field is compared against the Port building's
            // level instead.
            var place = DataStorage.UserBuildings.Buildings.Find(x => x.Type == BuildingType.Port);
            if (_newModel.TawnHallLevel > place.Level)
            {
                MessagesController.ShowMessage(
                    string.Format(Language.Get("not_enought_port_level")), 3);

                return false;
            }
        }

        // Only the currency being spent is checked: wood, stone and gold for a normal upgrade, the
        // real currency for a paid one. The true result is reached only when that currency
        // suffices.
        if (!real && !DataStorage.UserRes.HaveResources(_newModel.WoodCost, _newModel.StoneCost, _newModel.GoldCost))
        {
            MessagesController.ShowNotEnoughtForPrice(_newModel.WoodCost, _newModel.StoneCost, _newModel.GoldCost, 0);
        }
        else if (real && _newModel.RealCost > DataStorage.UserRes.Real)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _newModel.RealCost);
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The ship path sends "port/upgrade/&lt;id&gt;/2" when paying the real currency and "/1"
    /// otherwise, and leaves the window open until OnCompleteCmd closes it. The building path
    /// closes at once and reports later through OnCompleteUpgrade.
    /// </summary>
    private void Upgrade(bool real)
    {
        if (CheckRestrictions(real))
        {
            if (_showTag == "ship")
            {
                var ship = DataStorage.UserShips.Ships[_showParam];
                Helper.DoComplexRequest("port/upgrade/" + ship.ID + (real ? "/2" : "/1"), OnCompleteCmd);

            }
            else
            {
                new CmdUpgradeBuilding(_newModel.Type, real, OnCompleteUpgrade).DoIt();
                Close();
            }

        }
    }

    /// <summary>
    /// Returns to the previous screen and hides any open message.
    /// </summary>
    private void Close()
    {
        _manager.MoveScreenBack();
        MessagesController.Hide();
    }

    /// <summary>
    /// Shows the current output and its gain. For example, 100 now and 150 next gives the arguments
    /// 100 and 50. The capacity line uses the field that matches the next model's ProductType; if
    /// no type matches, that text keeps its last value.
    /// </summary>
    private void ShowProduction()
    {
        Production.SetActive(true);
        Helper.GetChild<UnityEngine.UI.Text>(Production, "txt_val").text = string.Format(Language.Get("upgrade_production_info"),
            _curModel.ProductionAmount,
            _newModel.ProductionAmount - _curModel.ProductionAmount);
        Helper.GetChild<UnityEngine.UI.Image>(Production, "res_icon").sprite =
                ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);

        if (_newModel.ProductType == ProductType.Wood)
        {

            Helper.GetChild<UnityEngine.UI.Text>(Production, "txt_val_capacity").text = string.Format(Language.Get("camp_info"),
                _curModel.CapacityWood,
                _newModel.CapacityWood - _curModel.CapacityWood);
        }else if (_newModel.ProductType == ProductType.Stone)
        {
            Helper.GetChild<UnityEngine.UI.Text>(Production, "txt_val_capacity").text = string.Format(Language.Get("camp_info"),
                _curModel.CapacityStone,
                _newModel.CapacityStone - _curModel.CapacityStone);
        }else if (_newModel.ProductType == ProductType.Gold)
        {
            Helper.GetChild<UnityEngine.UI.Text>(Production, "txt_val_capacity").text = string.Format(Language.Get("camp_info"),
                _curModel.CapacityGold,
                _newModel.CapacityGold - _curModel.CapacityGold);
        }

        Helper.GetChild<UnityEngine.UI.Image>(Production, "res_icon").sprite =
        ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);

        Helper.GetChild<UnityEngine.UI.Image>(Production, "res_icon_capacity").sprite =
            ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);
    }

    /// <summary>
    /// Unlike ShowProduction, this shows the new totals. Gold going from 1000 to 1500 reads "1500
    /// (+500)", with the gain in green.
    /// </summary>
    private void ShowResources()
    {
        WareHouse.SetActive(true);
        GetChild<Text>("txt_gold_val").text = string.Format("{0}<color=green> (+{1})</color>", _newModel.CapacityGold,
            _newModel.CapacityGold - _curModel.CapacityGold);
        GetChild<Text>("txt_stone_val").text = string.Format("{0}<color=green> (+{1})</color>", _newModel.CapacityStone,
            _newModel.CapacityStone - _curModel.CapacityStone);
        GetChild<Text>("txt_wood_val").text = string.Format("{0}<color=green> (+{1})</color>", _newModel.CapacityWood,
            _newModel.CapacityWood - _curModel.CapacityWood);
    }

    /// <summary>
    /// Lists units whose NeedVooDoo restriction equals the next level exactly, so only units
    /// unlocked by this upgrade appear. A new clone is made only when the pool runs short, with the
    /// sample switched on just for the clone.
    /// </summary>
    private void ShowVooDoo()
    {
        VooDoo.SetActive(true);
        var limit = 0;
        foreach (var unitModel in DataStorage.Units.Values.Where(x => x.RestrictionType == RestrictionType.NeedVooDoo
         && x.RestrictionValue == _newModel.Level))
        {

            if (limit >= _voodooItems.Count)
            {
                _voodooSample.SetActive(true);
                var item = Helper.Clone<InnInfoItem>(_voodooSample.gameObject, null);
                item.OnInfo += OnInfo;
                _voodooItems.Add(item);
                _voodooSample.SetActive(false);
            }
            _voodooItems[limit].gameObject.SetActive(true);
            _voodooItems[limit].Setup(unitModel);

            limit++;
        }

        while (limit < _voodooItems.Count)
        {
            _voodooItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the unit info screen by adding the unit ID to the screen command string.
    /// </summary>
    private void OnInfo(InnInfoItem item)
    {
        _manager.SwitchScreen("unit_info  " + item.Unit.ID);
    }

    private void ShowInn()
    {
        Inn.SetActive(true);
        var limit = 0;
        foreach (var unitModel in DataStorage.Units.Values.Where(x => x.RestrictionType == RestrictionType.NeedInn && x.RestrictionValue==_newModel.Level))
        {

            if (limit >= _innItems.Count)
            {
                _innSample.SetActive(true);
                var item = Helper.Clone<InnInfoItem>(_innSample.gameObject, null);
                item.OnInfo += OnInfo;
                _innItems.Add(item);
                _innSample.SetActive(false);
            }
            _innItems[limit].gameObject.SetActive(true);
            _innItems[limit].Setup(unitModel);

            limit++;
        }

        while (limit < _innItems.Count)
        {
            _innItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lists the buildings whose town hall requirement equals the next town hall level, skipping
    /// Main itself. Pooled items are reused in order and the leftovers are hidden after the loop.
    /// </summary>
    private void ShowLogovo()
    {
        Logovo.SetActive(true);

        var models = DataStorage.Buildings.Values.Where(x => x.TawnHallLevel == _newModel.Level);

        _sampleBuildingItem.SetActive(true);

        var limit = 0;
        foreach (var model in models)
        {
            if (model.Type == BuildingType.Main)
            {
                continue;
            }
            BuildingItem item;
            if (limit >= _buildingItems.Count)
            {
                item = Helper.Clone<BuildingItem>(_sampleBuildingItem, null);
                _buildingItems.Add(item);
            }
            else
            {
                item = _buildingItems[limit];
            }

            _lastBuildingItem = item.gameObject;
            item.Setup(model);
            item.gameObject.SetActive(true);

            limit++;
        }



        _sampleBuildingItem.SetActive(false);

        while (limit < _buildingItems.Count)
        {
            _buildingItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the current unit capacity and the gain from the next level.
    /// </summary>
    private void ShowCamp()
    {
        Camp.SetActive(true);
        Helper.GetChild<UnityEngine.UI.Text>(Camp, "txt_val").text = string.Format(Language.Get("camp_info"),
          _curModel.CapacityUnits,
          _newModel.CapacityUnits - _curModel.CapacityUnits);
    }

    /// <summary>
    /// Shows the Port panel and hides every pooled port item.
    /// </summary>
    private void ShowPort()
    {
        Port.SetActive(true);
        var limit = 0;

        while (limit < _portItems.Count)
        {
            _portItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes any open support popup, then lists supports whose RestrictionValue equals the next
    /// level. No type filter is applied, so the match rests on that value alone.
    /// </summary>
    private void ShowArmory()
    {
        Armory.SetActive(true);
        _armoryParams.transform.parent.gameObject.SetActive(false);
        var models = DataStorage.Supports.Values.Where(x => x.RestrictionValue == _newModel.Level);

        _sampleArmoryItem.SetActive(true);
        var limit = 0;

        foreach (var item in models)
        {
            ArmoryItem info;
            if (limit >= _armoryItems.Count)
            {
                info = Helper.Clone<ArmoryItem>(_sampleArmoryItem, null);
                info.OnInfo += OnSupportInfo;
                _armoryItems.Add(info);
            }
            else
            {
                info = _armoryItems[limit];
            }

            _lastArmoryItem = info.gameObject;
            info.Setup(item);
            info.gameObject.SetActive(true);

            limit++;
        }

        _sampleArmoryItem.SetActive(false);

        while (limit < _armoryItems.Count)
        {
            _armoryItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills the popup for the clicked support. The summon preview appears only when SpawnId is
    /// positive, and it then shows that unit and its SpawnCount.
    /// </summary>
    private void OnSupportInfo(ArmoryItem item)
    {
        var model = item.Model;
        _armoryParams.transform.parent.gameObject.SetActive(true);
        _armoryParams.Setup(model);
        Helper.GetChild<UnityEngine.UI.Text>(_armoryParams.transform.parent.gameObject, "txt_name").text =
            Language.Get(model.Title);
        Helper.GetChild<UnityEngine.UI.Text>(_armoryParams.transform.parent.gameObject, "txt_desc").text =
            Language.Get(model.Description);
        _armorySummon.gameObject.SetActive(model.SpawnId > 0);
        if (model.SpawnId > 0)
        {
            _armorySummon.Setup(DataStorage.Units[model.SpawnId], model.SpawnCount, string.Empty);
        }


    }
    /// <summary>
    /// Resizes the scroller of each visible list panel to fit its last filled item; the port panel
    /// is skipped until an item exists.
    /// </summary>
    private void Update()
    {
        if (Armory.activeSelf)
        {
            Helper.ResizeScrollerContext(_lastArmoryItem, true);
        }

        if (Logovo.activeSelf)
        {
            Helper.ResizeScrollerContext(_lastBuildingItem, true);
        }
        if (Smithy.activeSelf)
        {
            Helper.ResizeScrollerContext(_lastSmithyItem, true);
        }
        if (Port.activeSelf && _lastPortItem != null)
        {
            Helper.ResizeScrollerContext(_lastPortItem.gameObject, true);
        }
    }

    /// <summary>
    /// Lists equipment unlocked at the next level, gated by adventures. An item with a nonzero
    /// AdventureId needs a user adventure with that ID where Stars + 1 &gt;= AdventureStars. With
    /// AdventureStars 3, a record of 2 stars qualifies (3 &gt;= 3) and a record of 1 star does not.
    /// </summary>
    private void ShowSmithy()
    {
        Smithy.SetActive(true);
        _smithyParams.transform.parent.gameObject.SetActive(false);
        var models = DataStorage.Equip.Values.Where(x => x.RestrictionValue == _newModel.Level);

        _sampleSmithyItem.SetActive(true);
        var limit = 0;

        foreach (var item in models)
        {
            if (item.AdventureId != 0 &&
                DataStorage.UserAdventures.Adventures.FirstOrDefault(
                    x => x.Adventure == item.AdventureId &&
                         x.Stars + 1 >= item.AdventureStars) == null)
            {
                continue;
            }
            
            SmithyItem info;
            if (limit >= _smithyItems.Count)
            {
                info = Helper.Clone<SmithyItem>(_sampleSmithyItem, null);
                info.OnInfo += OnEquipInfo;
                _smithyItems.Add(info);
            }
            else
            {
                info = _smithyItems[limit];
            }

            _lastSmithyItem = info.gameObject;
            info.Setup(item);
            info.gameObject.SetActive(true);

            limit++;
        }

        _sampleSmithyItem.SetActive(false);

        while (limit < _smithyItems.Count)
        {
            _smithyItems[limit++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Armor hides the hero avatar and is shown without a comparison weapon. For weapons, the
    /// method takes the first MainHeroes unit using that WeaponType, then the unit with the same
    /// Avatar at the item's MinUnitLevel. That unit's default main-hand or off-hand weapon becomes
    /// the comparison; if no unit is found, null is passed for both the weapon and the avatar
    /// setup.
    /// </summary>
    private void OnEquipInfo(SmithyItem item)
    {
        var model = item.Equip;
        _smithyParams.transform.parent.gameObject.SetActive(true);
        if (model.Type == EquipType.Armor)
        {
            _smithyHero.gameObject.SetActive(false);
            _smithyParams.SetupEquip(model, null);

        }
        else
        {
            var unit =
                DataStorage.Units.Values.FirstOrDefault(
                    x => x.MainHandType == model.WeaponType && x.ShopType == ShopType.MainHeroes);

            if (unit != null)
            {
                unit =
                    DataStorage.Units.Values.FirstOrDefault(
                        x => x.Avatar == unit.Avatar && x.Level == model.MinUnitLevel);
            }
            if (model.Type == EquipType.MainHand)
            {
                _smithyParams.SetupEquip(model, unit != null ? DataStorage.Weapons[unit.DefaultMainHand] : null);
            }
            else
            {
                _smithyParams.SetupEquip(model, unit != null ? DataStorage.Weapons[unit.DefaultOffHand] : null);
            }
            _smithyHero.gameObject.SetActive(true);
            _smithyHero.Setup(unit, 0, string.Empty);
        }

        // The ability button is shown only for a positive AbilityId, which is then looked up in
        // the abilities table.
        _smithyAbility.gameObject.SetActive(model.AbilityId > 0);
        if (model.AbilityId > 0)
        {
            _smithyAbility.Setup(DataStorage.Abilities[model.AbilityId]);
        }
        Helper.GetChild<UnityEngine.UI.Text>(_smithyParams.transform.parent.gameObject, "txt_name").text = Language.Get(model.Title);
    }
}
