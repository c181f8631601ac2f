/*
 * Lists captains: the hero units the player owns, then level-1 heroes not yet owned that can be
 * unlocked. Item widgets are pooled; CheckItemsLimit clones a new one from the sample only when
 * the list runs short. Each clone's events are wired once, to the handlers that open shop, info,
 * ship, level-up or arena screens. Unless the screen is shown with the logovo tag, OnShow also
 * asks for arena server info. OnServerInfo then connects Server.Instance and stores the auth token
 * that the start handler needs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using utils;

// ReSharper disable once CheckNamespace
internal class ChoiceCapitan : WindowWithPassiveAbilities
{

    private GameObject _heroSample;
    readonly List<CaptainItem> _heroes = new List<CaptainItem>();
    private GameObject _lastItem;
    private InventoryPopup _inventory;
    private string _arenaUrl;
    private int _arenaPort;
    private string _arenaAuth;

    public ChoiceCapitan()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _heroSample = this.GetChild<CaptainItem>("item").gameObject;
        _inventory = this.GetChild<InventoryPopup>("inventory");
    }

    /// <summary>
    /// Called with count values that rise one at a time from 0, so idx is never past Count and each
    /// call adds at most one item.
    /// </summary>
    private void CheckItemsLimit(int idx)
    {
        if (idx >= _heroes.Count)
        {
            var c = Helper.Clone<CaptainItem>(_heroSample);
            c.SetInventory(_inventory);
            c.OnShop += OnShop;
            c.OnStart += OnStart;
            c.OnInfo += OnInfo;
            c.OnShip += OnShip;
            c.OnLevelup += OnLevelup;
            _heroes.Add(c);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        Camera.main.farClipPlane = 2.0f;
        _inventory.gameObject.SetActive(false);

        // BuildingButtons opens this screen with the logovo tag, which skips the arena request and
        // is passed to Setup for owned heroes.
        if (_showTag != "logovo")
        {
            Helper.DoComplexRequest("arena/server", OnServerInfo);
        }

        // These are candidate unowned heroes: all level-1 hero units, pruned below by what the
        // player owns.
        var notHad = (DataStorage.Units.Values.Where(x => x.Level == 1 && x.UnitType == StaticData.UnitType.Hero).ToList());
        // The sample is active while clones are made, so new clones start active. It is hidden
        // again after the lists are built.
        _heroSample.SetActive(true);
        var count = 0;
        
        foreach (var user_unit in DataStorage.UserUnits.Units)
        {
            var unit = DataStorage.Units[user_unit.Unit];
            if (unit.UnitType != StaticData.UnitType.Hero)
            {
                continue;
            }
            // Matching is by Avatar, so owning a hero at any level removes its level-1 entry.
            notHad.RemoveAll(x => x.Avatar == unit.Avatar);
            CheckItemsLimit(count);
            _heroes[count].gameObject.SetActive(true);
            _heroes[count].Setup(user_unit, _showTag == "logovo");
            _lastItem = _heroes[count].gameObject;
            count++;
        }

        foreach (var unit in notHad)
        {
            // An unowned hero tied to an adventure is shown only when UserAdventures.Have reports
            // that adventure with First stars. Heroes outside the MainHeroes shop are also
            // skipped.
            if (unit.AdventureId > 0 && !DataStorage.UserAdventures.Have(unit.AdventureId, StaticData.AdvStars.First))
            {
                continue;
            }
            if (unit.ShopType != StaticData.ShopType.MainHeroes)
            {
                continue;
            }
            CheckItemsLimit(count);
            _heroes[count].gameObject.SetActive(true);
            _heroes[count].Setup(unit);
            _lastItem = _heroes[count].gameObject;
            count++;
        }

        _heroSample.SetActive(false);

        // Pooled items left over from a longer earlier list are hidden.
        for (int i = count; i < _heroes.Count; i++)
        {
            _heroes[i].gameObject.SetActive(false);
        }
    }

    private void OnLevelup(UserData.UserUnit userUnit)
    {
        if (userUnit != null)
        {
            _manager.SwitchScreen("ability_up  " + userUnit.ID);
        }
    }

    private void OnShip(UserData.UserUnit userUnit)
    {
        // The unit's own ship comes first, then the first ship without a captain, then the first
        // ship. Nothing happens if the player owns no ships.
        var crew = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == userUnit.ID);
        if (crew != null)
        {
            _manager.SwitchScreen("map_ship  " + crew.UserShip);
        }
        else
        {
            foreach (var ship in DataStorage.UserShips.Ships)
            {
                var t = ship.GetCaptain();
                if (t == null)
                {
                    _manager.SwitchScreen("map_ship  " + ship.ID);
                    return;
                }
            }
            if(DataStorage.UserShips.Ships.Count>0)
                _manager.SwitchScreen("map_ship  " + DataStorage.UserShips.Ships[0].ID);
        }
    }

    private void OnInfo(CaptainItem item)
    {
        // The user form carries a user unit ID. The other form leaves the middle part empty and
        // passes the static unit ID.
        if (item.UserUnit != null)
            _manager.SwitchScreen("unit_info user " + item.UserUnit.ID);
        else
            _manager.SwitchScreen("unit_info  " + item.Unit.ID);
        
    }

    private void OnStart(UserData.UserUnit userUnit)
    {
        // Nothing happens until OnServerInfo has stored a nonempty token. The server receives the
        // static unit ID as Captain, while the room screen gets the user unit ID.
        if (!string.IsNullOrEmpty(_arenaAuth))
        {
            var unit = DataStorage.Units[userUnit.Unit];
            Server.Instance.Push("{ \"Auth\":\"" + _arenaAuth + "\",\"Captain\":" + unit.ID + "}");
            Visible = false;
            _manager.SwitchScreen("choice_room  " + userUnit.ID);
        }
    }

    private void OnShop(CaptainItem item)
    {
        if (item.UserUnit != null)
        {
            var bm = HelperDataStorage.GetBuildinModel(StaticData.BuildingType.Smithy);
            // Shopping for a captain is blocked while the smithy is still at level 0.
            if (bm.Level == 0)
            {
                MessagesController.ShowMessage(StaticData.Language.Get("need_build_smithy"), 3f);
                return;
            }

            Visible = false;
            _manager.SwitchScreen("shop  " + item.UserUnit.ID);
        }
    }

    private void OnServerInfo(JSONNode answer)
    {
        // Missing keys become an empty string or 0, and the connection is attempted either way.
        _arenaAuth = answer.GetKey("Auth", string.Empty);
        _arenaUrl = answer.GetKey("Addr", string.Empty);
        _arenaPort = answer.GetInt("Port", 0);
        Server.Instance.ConnectToActiveServer(_arenaUrl, _arenaPort);
    }

    public override void OnBtnClick(Button btn)
    {
        // Any click first hides the current message.
        MessagesController.Hide();
        if (btn.name == "btn_shop")
        {
            Visible = false;
            _manager.SwitchScreen("shop pvp");
        }
        else if (btn.name == "btn_hide_inventory")
        {
            _inventory.gameObject.SetActive(false);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    private void HideAllSlots()
    {
        // Hides the three active slots btn_ability0..2, skipping any that are absent, and then
        // every passive slot.
        for (int i = 0; i < 3; i++)
        {
            var ability = this.GetChild<AbilityItem>("btn_ability" + i);
            if (ability != null)
            {
                ability.SetSlotVisible(false);
            }
        }
        foreach (var passiveAbility in _passiveAbilities)
        {
            passiveAbility.SetSlotVisible(false);
        }
    }

    void Update()
    {
        // The scroll content is resized to the last shown item on every frame.
        Helper.ResizeScrollerContext(_lastItem, true);
    }
}
