/*
 * Drives a ship crew screen that shows one ship's captain slot, up to eight unit slots, up to five
 * support slots and, when the layout has a reserve row, a filtered list of units or supports not
 * placed on the ship. OnShow resolves the ship from the show parameter and calls OnFilterChange,
 * which redraws crew, reserve and supports from the shared DataStorage lists. Every slot raises
 * OnChageState when clicked; that handler either opens the resurrect or recharge popup or moves
 * the item between crew and reserve. Each move edits DataStorage.UserCrew.Crew first, redraws
 * through OnFilterChange and then sends a request built from the item and ship IDs. Update runs
 * every frame to size scrollers, toggle scroll arrows and count down the repair and resurrection
 * timers.
 */
using utils;
using StaticData;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UI = UnityEngine.UI;


class Ship : GuiScreen
{
    /// <summary>
    /// Set in OnShow from _showParam; the redraw methods, the click handlers and Update all read
    /// it.
    /// </summary>
    UserData.UserShip _ship;
    /// <summary>
    /// Static model of _ship; its Capacity and Support are added to the ship's own Capacity and
    /// Support to get the number of open unit and support slots.
    /// </summary>
    StaticData.ShipModel _shipModel;

    /// <summary>
    /// Fixed pool of eight unit slots created in OnStart; UpdateCrew fills them in order, empties
    /// the open ones left over and locks those past the ship's capacity.
    /// </summary>
    readonly List<CrewItem> _itemsCrew = new List<CrewItem>();
    /// <summary>
    /// Reserve slots, grown on demand by UpdateReserve and reused by index between redraws; the
    /// pool is destroyed and rebuilt when the reserve switches between unit and support templates.
    /// </summary>
    readonly List<CrewItem> _itemsReserve = new List<CrewItem>();
    readonly List<CrewItem> _itemsSupport = new List<CrewItem>();
    /// <summary>
    /// Records whether the reserve pool was last filled with support-template clones, so
    /// UpdateReserve rebuilds the pool only when the filter kind changes.
    /// </summary>
    bool _prevReserveIsSupport;

    /// <summary>
    /// Template objects stay hidden outside the redraw methods; they are switched on only while
    /// slots are cloned or refilled.
    /// </summary>
    GameObject _sampleCrewItem;
    /// <summary>
    /// The _last fields hold the last slot of each list; Update passes them to
    /// Helper.ResizeScrollerContext every frame.
    /// </summary>
    GameObject _lastCrewItem;

    GameObject _sampleReserveItem;
    GameObject _lastReserveItem;

    GameObject _sampleSupportItem;
    /// <summary>
    /// Copy of the support template moved into the reserve container in OnStart; UpdateReserve
    /// clones it for reserve slots while the supports filter is on.
    /// </summary>
    GameObject _sampleSupportReserveItem;
    GameObject _lastSupportItem;

    UI.Toggle _filterHeroes;
    UI.Toggle _filterUnits;
    UI.Toggle _filterSupport;
    UI.Image _empty;

    /// <summary>
    /// Captain slot, filled by UpdateCrew with the ship's hero.
    /// </summary>
    CrewItem _capitan;
    UI.Image _left;
    UI.Image _right;

    UI.ScrollRect _scroll;

    CrewResurectPopup _resurect;
    Vector3 _offsetResurect;

    SupportRechargePopup _recharge;
    Vector3 _offsetRecharge;

    UI.Text _wood;
    UI.Text _stone;
    UI.Text _gold;
    UI.Text _skull;

    /// <summary>
    /// Ship card; it also carries the repair timer and repair price texts that Update refreshes.
    /// </summary>
    CrewItem _shipItem;
    UI.Button _capResurect;
    UI.Text _resTimer;
    UI.Text _repairTimer;
    UI.Text _repairPrice;
    UI.Button _hidePopup;

    UI.Text _shipName;

    public Ship()
    {
        IsOver = true;
    }

    /// <summary>
    /// Looks up all child widgets once. The reserve row, its filters, the arrows and the scroller
    /// are optional: without a reserve_item child they stay null, and OnFilterChange, OnChageState
    /// and Update check for that before touching them.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        _sampleCrewItem = GetChild<CrewItem>("crew_item").gameObject;
        // All eight unit slots are made up front because UpdateCrew indexes up to slot 7 to show
        // locked slots.
        while (_itemsCrew.Count < 8)
        {
            var item = _sampleCrewItem.Clone<CrewItem>();
            item.OnChangeState += OnChageState;
            item.CrewType = StaticData.CrewType.Unit;
            _itemsCrew.Add(item);
        }
        // The template is hidden after cloning so it does not appear as an extra slot.
        _sampleCrewItem.SetActive(false);

        _capitan = GetChild<CrewItem>("capitan");
        _capitan.OnChangeState += OnChageState;

        _sampleSupportItem = GetChild<CrewItem>("support_item").gameObject;

        var rti = GetChild<CrewItem>("reserve_item");
        if(rti != null){
            _sampleReserveItem = rti.gameObject;
            _sampleReserveItem.SetActive(false);

            // The support template is cloned here, before it is hidden further down, and
            // reparented so its clones land in the reserve row instead of the support row.
            _sampleSupportReserveItem = _sampleSupportItem.Clone();
            _sampleSupportReserveItem.transform.SetParent(_sampleReserveItem.transform.parent);
            _sampleSupportReserveItem.SetActive(false);

            _filterHeroes = GetChild<UI.Toggle>("filter_hero");
            _filterUnits = GetChild<UI.Toggle>("filter_units");
            _filterSupport = GetChild<UI.Toggle>("filter_supports");

            _left = GetChild<UI.Image>("arrow_left");
            _right = GetChild<UI.Image>("arrow_right");

            _scroll = GetChild<UI.ScrollRect>("scroller");
        }

        _shipItem = GetChild<CrewItem>("ship");
        if (_shipItem != null)
        {
            _repairTimer = _shipItem.gameObject.GetChild<UI.Text>("txt_repair_timer");
            _repairPrice = _shipItem.gameObject.GetChild<UI.Text>("txt_repair_price");
        }

        _capResurect = _capitan.gameObject.GetChild<UI.Button>("btn_resurrect");
        _resTimer = _capitan.gameObject.GetChild<UI.Text>("txt_res_timer");


        // Five support slots, matching the upper bound of the locking loop in UpdateSupports.
        while (_itemsSupport.Count < 5)
        {
            var item = _sampleSupportItem.Clone<CrewItem>();
            item.OnChangeState += OnChageState;
            item.CrewType = StaticData.CrewType.Support;
            _itemsSupport.Add(item);
        }
        _sampleSupportItem.SetActive(false);

        _empty = GetChild<UI.Image>("empty");

        // Offsets are scaled from a 2560 by 1600 layout; on a 1280 wide screen, for example, the
        // resurrect popup sits 9 * 1280 / 2560 = 4.5 pixels right of the clicked slot.
        _offsetResurect = new Vector3(9 * Screen.width / 2560f, 124 * Screen.height / 1600f, 0);
        _offsetRecharge = new Vector3(101 * Screen.width / 2560f, 420 * Screen.height / 1600f, 0);

        _resurect = GetChild<CrewResurectPopup>("popup_resurrect_crew");
        _hidePopup = GetChild<UI.Button>("btn_hide_popup");
        _recharge = GetChild<SupportRechargePopup>("popup_support_charge");

        _wood = GetChild<UI.Text>("txt_wood");
        _stone = GetChild<UI.Text>("txt_stone");
        _gold = GetChild<UI.Text>("txt_gold");
        _skull = GetChild<UI.Text>("txt_skull");

        _shipName = GetChild<UI.Text>("txt_ship_name");
    }

    /// <summary>
    /// Removes the first crew entry with this unit ID and unit type, on whichever ship it sits,
    /// then redraws and notifies the server. When no entry exists the redraw and request still
    /// happen.
    /// </summary>
    private void MoveToReserve(UserData.UserUnit unit)
    {
        var c = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == unit.ID && x.Type == StaticData.CrewType.Unit);
        if (c != null)
            DataStorage.UserCrew.Crew.Remove(c);

        OnFilterChange();
        Helper.DoBaseRequest("crew/reserve/unit/" + unit.ID);
    }

    /// <summary>
    /// Unlike the unit overload, the entry must also belong to this ship, and the request path
    /// carries both the support ID and the ship ID.
    /// </summary>
    private void MoveToReserve(UserData.UserSupport support)
    {
        var c = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == support.ID && x.Type == StaticData.CrewType.Support && x.UserShip == _ship.ID);
        if (c != null)
            DataStorage.UserCrew.Crew.Remove(c);

        OnFilterChange();
        Helper.DoBaseRequest("crew/reserve/support/" + support.ID + "/" + _ship.ID);
    }

    /// <summary>
    /// Makes a hero the captain of this ship, replacing the current one. It does nothing when the
    /// unit is already crewed on any ship or is not a hero; otherwise the first hero entry on this
    /// ship is removed and a new entry with Position -1 is appended.
    /// </summary>
    private void SetCapitan(UserData.UserUnit unit)
    {
        var c = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == unit.ID && x.Type == StaticData.CrewType.Unit);
        if (c != null)
            return;

        var m = DataStorage.Units[unit.Unit];
        if (m.UnitType != StaticData.UnitType.Hero)
            return;

        // looking that other CAP in this ship & remove
        foreach (var item in DataStorage.UserCrew.Crew.Where(x => x.UserShip == _ship.ID))
        {
            // Supports share the crew list, so only unit entries can be the old captain.
            if (item.Type != CrewType.Unit)
                continue;

            var u = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == item.CrewID);
            // Entries whose unit record is missing from UserUnits are passed over rather than
            // treated as the captain.
            if (u == null)
                continue;

            var mu = DataStorage.Units[u.Unit];
            if (mu.UnitType != StaticData.UnitType.Hero)
                continue;

            DataStorage.UserCrew.Crew.Remove(item);
            // The loop must stop right after Remove, because the list being enumerated has changed
            // and continuing would throw.
            break;
        }

        var uc = new UserData.UserCrew
        {
            UserShip = _ship.ID,
            CrewID = unit.ID,
            Type = StaticData.CrewType.Unit,
            Position = -1
        };
        DataStorage.UserCrew.Crew.Add(uc);

        OnFilterChange();
        Helper.DoBaseRequest("crew/unit/" + unit.ID + "/" + _ship.ID);
    }

    /// <summary>
    /// Heroes are routed to SetCapitan; other units join only while the ship has a free unit slot.
    /// </summary>
    private void MoveToCrew(UserData.UserUnit unit)
    {
        // if already in crew - skip operation
        var c = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == unit.ID && x.Type == StaticData.CrewType.Unit);
        if (c != null)
            return;

        var m = DataStorage.Units[unit.Unit];
        if (m.UnitType == StaticData.UnitType.Hero)
        {
            SetCapitan(unit);
            return;
        }

        // looking that unit already in crew & counting
        var crewCount = 0;
        foreach (var item in DataStorage.UserCrew.Crew.Where(x => x.UserShip == _ship.ID))
        {
            if (item.Type != CrewType.Unit)
                continue;

            var u = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == item.CrewID);
            // Entries whose unit record is missing still count as occupied slots; only heroes are
            // left out of the count.
            if (u != null && DataStorage.Units[u.Unit].UnitType == StaticData.UnitType.Hero)
                continue;

            crewCount++;
        }
        // With model Capacity 3 and ship Capacity 1 there are four slots: a unit is accepted when
        // three are counted and refused when four are.
        if (crewCount >= _shipModel.Capacity + _ship.Capacity)
            return;

        var uc = new UserData.UserCrew
        {
            UserShip = _ship.ID,
            CrewID = unit.ID,
            Type = CrewType.Unit,
            Position = -1
        };
        DataStorage.UserCrew.Crew.Add(uc);

        OnFilterChange();
        Helper.DoBaseRequest("crew/unit/" + unit.ID + "/" + _ship.ID);
    }

    /// <summary>
    /// Duplicate and limit checks look only at this ship's entries; the limit is model Support plus
    /// ship Support.
    /// </summary>
    private void MoveToCrew(UserData.UserSupport support)
    {
        // if already in crew - skip operation
        var c = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == support.ID && x.UserShip == _ship.ID && x.Type == StaticData.CrewType.Support);
        if (c != null)
            return;

        var supportCount = DataStorage.UserCrew.Crew.Count(x => x.Type == StaticData.CrewType.Support && x.UserShip == _ship.ID);
        if (supportCount >= _shipModel.Support + _ship.Support)
            return;

        var uc = new UserData.UserCrew
        {
            UserShip = _ship.ID,
            CrewID = support.ID,
            Type = CrewType.Support,
            Position = -1
        };
        DataStorage.UserCrew.Crew.Add(uc);

        OnFilterChange();
        Helper.DoBaseRequest("crew/support/" + support.ID + "/" + _ship.ID);
    }


    /// <summary>
    /// _showParam holds the ship ID; the ship and its model must be resolved before OnFilterChange
    /// because every redraw reads them. Island camera dragging is turned off while the screen is
    /// shown.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        _ship = DataStorage.UserShips.Ships.Find(x => x.ID == _showParam);
        _shipModel = DataStorage.Ships[_ship.Ship];
        _shipName.text = StaticData.Language.Get("SHIP_NAME_" + _ship.Name);

        GetChild<UI.GridLayoutGroup>("crew").constraintCount = 4;

        OnFilterChange();

        // Closes any popup still open from an earlier visit.
        HidePopup();
    }

    /// <summary>
    /// Closes both popups together with the full-screen btn_hide_popup button that dismisses them.
    /// </summary>
    void HidePopup()
    {
        _resurect.gameObject.SetActive(false);
        _recharge.gameObject.SetActive(false);
        _hidePopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Dispatches on the button's object name; names not matched here fall through to the base
    /// screen.
    /// </summary>
    public override void OnBtnClick(UI.Button btn)
    {
        if (btn.name == "btn_hide_popup")
        {
            _resurect.gameObject.SetActive(false);
            _recharge.gameObject.SetActive(false);
            _hidePopup.gameObject.SetActive(false);
        }
        else if (btn.name == "btn_resurrect")
        {
            // btn_resurrect is the captain slot's own button, so it acts on _capitan.Unit and pays
            // in Real against ResPriceCrystals, with UpdateCrew passed as the callback; the popup
            // buttons below act on _resurect.Unit instead.
            var u = _capitan.Unit;
            var m = DataStorage.Units[u.Unit];

            if (DataStorage.UserRes.Real < m.ResPriceCrystals)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, m.ResPriceCrystals);
                return;
            }

            u.CallResurect(false, UpdateCrew);
        }
        else if (btn.name == "btn_resurrect_gold")
        {
            // ResUnit(true) pays gold; the skull button passes false and pays Real.
            ResUnit(true);
        }
        else if (btn.name == "btn_resurrect_scull")
        {
            ResUnit(false);
        }
        else if (btn.name == "btn_out_crew")
        {
            MoveToReserve(_resurect.Unit);
            HidePopup();
        }
        else if (btn.name.StartsWith("btn_charge_"))
        {
            // btn_charge_skull pays in Real; any other btn_charge_ name pays wood, stone and gold.
            // Only missing charges are billed: a support with Capacity 10 and Count 4 costs 6
            // times each unit price.
            var skull = btn.name == "btn_charge_skull";
            var m = DataStorage.Supports[_recharge.Support.Support];
            var count = m.Capacity - _recharge.Support.Count;
            if (skull)
            {
                if (DataStorage.UserRes.Real < count * m.RealCost)
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, 0, count * m.RealCost);
                    return;
                }
            }
            else
            {
                var wood = count * m.WoodCost;
                var stone = count * m.StoneCost;
                var gold = count * m.GoldCost;

                if (!DataStorage.UserRes.HaveResources(wood, stone, gold))
                {
                    MessagesController.ShowNotEnoughtForPrice(wood, stone, gold, 0);
                    return;
                }
            }

            // The command is issued only after the balance check passes; supports are redrawn
            // right away and the popup closed.
            new CmdSupportRecharge(_recharge.Support, skull).DoIt();

            UpdateSupports();
            HidePopup();
        }
        else if (btn.name == "btn_out_support")
        {
            MoveToReserve(_recharge.Support);
            HidePopup();
        }
        else if (btn.name == "btn_repair")
        {
            var exp = _ship.GetExp();

            // Price grows with the seconds left: 600 seconds, RepairCost 100 and RepairTime 3600
            // give 1 + round(16.67) = 18 Real. Update shows the same formula as the price text.
            var price = 1 + Mathf.RoundToInt((_ship.Timer - UnixTimeStamp.TimeStamp) * exp.RepairCost / (float)exp.RepairTime);
            if (DataStorage.UserRes.Real < price)
            {
                MessagesController.ShowMessage(string.Format(StaticData.Language.Get("not_enought_resources")), 3);
                return;
            }

            new CmdShipRepair(_ship, price).DoIt();

            // OnShow reloads the ship record and redraws the whole screen after the repair.
            OnShow();
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Applies a server answer: a support already in UserSupports with a known model is set to full
    /// Capacity; otherwise, when the answer has a Support node, the parsed support is appended. A
    /// UserRes node updates the balance before supports are redrawn.
    /// </summary>
    void OnCompleteRecharge(JSONNode answer)
    {
        var supp = UserData.UserSupport.FromJson(answer["Support"]);
        // A Support model ID of 0 skips the lookup, which sends the answer to the append branch.
        var man = supp.Support > 0? DataStorage.Supports[supp.Support]: null;

        var l = DataStorage.UserSupports.Support.FirstOrDefault(x => x.ID == supp.ID);
        if (l != null && man != null)
        {
            l.Count = man.Capacity;
        }
        else if (answer["Support"] != null)
        {
            DataStorage.UserSupports.Support.Add(supp);
        }

        if (answer["UserRes"] != null)
        {
            DataStorage.UserRes.Update(answer["UserRes"]);
        }

        UpdateSupports();
        HidePopup();
    }

    /// <summary>
    /// Resurrects the unit in the resurrect popup, paying gold when gold is true and Real
    /// otherwise, and shows the missing price when the balance is short. The popup closes as soon
    /// as the call is made; UpdateCrew is passed as the callback.
    /// </summary>
    void ResUnit(bool gold)
    {
        var u = _resurect.Unit;
        var m = DataStorage.Units[u.Unit];

        if (gold && DataStorage.UserRes.Gold < m.ResPriceGold)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, m.ResPriceGold, 0);
            return;
        }
        if (!gold && DataStorage.UserRes.Real < m.ResPriceCrystals)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, m.ResPriceCrystals);
            return;
        }

        u.CallResurect(gold, UpdateCrew);

        HidePopup();
    }

    // for update and arrows
    void Update()
    {
        // The _last fields are set by the redraw methods, so the scroller content follows the
        // latest slot counts.
        Helper.ResizeScrollerContext(_lastCrewItem, true);
        Helper.ResizeScrollerContext(_lastReserveItem, true);
        Helper.ResizeScrollerContext(_lastSupportItem, true);

        if(_left != null)
        {
            // Arrows show only when there is more to scroll, hiding within 0.5% of either end of
            // the horizontal range.
            _left.enabled = _scroll.horizontalNormalizedPosition > 0.005f;
            _right.enabled = _scroll.horizontalNormalizedPosition < 0.995f;
        }

        // After the repair time has passed the ship card is set up again each frame; before that
        // the countdown and price texts are refreshed.
        if (_ship.Timer <= UnixTimeStamp.TimeStamp)
        {
            _shipItem.SetupShip(_ship);
        }
        else
        {
            _repairTimer.text = string.Format(StaticData.Language.Get("battle_ship_repair_time"), UnixTimeStamp.GetDottedTimeSpan(_ship.Timer));

            var exp = _ship.GetExp();
            var price = 1 + Mathf.RoundToInt((_ship.Timer - UnixTimeStamp.TimeStamp) * exp.RepairCost / (float)exp.RepairTime);
            _repairPrice.text = price.ToString();
        }

        if (_capitan.Unit != null && _capitan.Unit.Cadaver)
        {
            if (_resTimer != null)
            {
                _resTimer.text = UnixTimeStamp.GetDottedTimeSpan(_capitan.Unit.ResTimer);
            }
            // When a dead captain's resurrection time arrives, the unit is marked alive locally
            // and OnShow redraws everything; clearing Cadaver stops this branch from firing again
            // next frame.
            if (_capitan.Unit.ResTimer <= UnixTimeStamp.TimeStamp)
            {
                _capitan.Unit.Cadaver = false;
                _capitan.Unit.ResTimer = 0;
                OnShow();
            }
        }
    }

    /// <summary>
    /// Redraws the captain and unit slots from this ship's crew entries. The captain slot is reset
    /// first and filled from a hero entry; non-hero units fill _itemsCrew in list order, stopping
    /// once all eight are used, before the ship card is refreshed.
    /// </summary>
    void UpdateCrew()
    {
        // clean capitan
        _empty.gameObject.SetActive(true);
        _capitan.HideIcon();
        _capResurect.gameObject.SetActive(false);

        _sampleCrewItem.SetActive(true);

        // iterate all ship
        var crew = DataStorage.UserCrew.Crew.Where(x => x.UserShip == _ship.ID);
        int crewIndex = 0;
        foreach (var item in crew)
        {
            if (item.Type != CrewType.Unit)
                continue;

            var unit = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == item.CrewID);
            if (unit == null)
                continue;

            var man = DataStorage.Units[unit.Unit];
            if (man.UnitType == StaticData.UnitType.Hero)
            {
                _empty.gameObject.SetActive(false);
                _capitan.SetupCapitan(unit, "_result");
                // The captain's resurrect button shows only for a dead captain, labelled with the
                // crystal price.
                _capResurect.gameObject.SetActive(unit.Cadaver);
                if (unit.Cadaver)
                {
                    _capResurect.gameObject.GetChild<UI.Text>("txt_val").text = man.ResPriceCrystals.ToString();
                }
            }
            else
            {
                if (crewIndex >= _itemsCrew.Count)
                {
                    break;
                }

                var crewItem = _itemsCrew[crewIndex];
                _lastCrewItem = crewItem.gameObject;
                crewItem.gameObject.SetActive(true);
                crewItem.Setup(unit);
                crewIndex++;
            }
        }
        // The scroller ends at the last open slot rather than the last filled one, so empty open
        // slots stay reachable.
        _lastCrewItem = _itemsCrew[_shipModel.Capacity + _ship.Capacity - 1].gameObject;

        // hide other
        for (var i = Math.Min(_shipModel.Capacity + _ship.Capacity, crewIndex); i < 8; i++)
        {
            if (i >= _shipModel.Capacity + _ship.Capacity)
            {
                _itemsCrew[i].SetLocked();
            }
            else
            {
                _itemsCrew[i].HideIcon();
            }
        }

        _sampleCrewItem.SetActive(false);

        // update ship
        _shipItem.SetupShip(_ship);
    }

    /// <summary>
    /// Destroys the reserve clones outright, since unit and support slots come from different
    /// templates and are not reused across kinds.
    /// </summary>
    void ClearReserveItems()
    {
        foreach (var item in _itemsReserve)
        {
            Destroy(item.gameObject);
        }
        _itemsReserve.Clear();
    }

    /// <summary>
    /// Lists reserve entries for the active filter, reusing pooled slots by index and cloning more
    /// as needed. The heroes and units filters show hero or non-hero units crewed on no ship; the
    /// supports filter shows supports with charges left that are not on this ship. The list is
    /// padded with empty slots to seven, and pooled slots past the used count are hidden.
    /// </summary>
    void UpdateReserve()
    {
        _sampleReserveItem.SetActive(true);
        _sampleSupportReserveItem.SetActive(true);

        int ri = 0;

        if (_filterHeroes.isOn || _filterUnits.isOn)
        {
            if (_prevReserveIsSupport)
            {
                ClearReserveItems();
            }
            _prevReserveIsSupport = false;

            foreach (var unit in DataStorage.UserUnits.Units)
            {
                var man = DataStorage.Units[unit.Unit];
                if (_filterHeroes.isOn && man.UnitType != StaticData.UnitType.Hero)
                    continue;
                if (_filterUnits.isOn && man.UnitType == StaticData.UnitType.Hero)
                    continue;

                // search in crew
                var crew = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == unit.ID && x.Type == StaticData.CrewType.Unit);
                if (crew != null)
                    continue;

                CrewItem reserve;
                if (ri >= _itemsReserve.Count)
                {
                    reserve = _sampleReserveItem.Clone<CrewItem>();
                    reserve.OnChangeState += OnChageState;
                    _itemsReserve.Add(reserve);
                }
                else
                {
                    reserve = _itemsReserve[ri];
                }

                _lastReserveItem = reserve.gameObject;
                // CrewType tells OnChageState which filter to switch to after a click.
                reserve.CrewType = man.UnitType == StaticData.UnitType.Hero? StaticData.CrewType.Hero: StaticData.CrewType.Unit;
                reserve.Setup(unit);
                reserve.gameObject.SetActive(true);
                ri++;
            }
        }
        else if (_filterSupport.isOn)
        {
            if (!_prevReserveIsSupport)
            {
                ClearReserveItems();
            }
            _prevReserveIsSupport = true;

            foreach (var support in DataStorage.UserSupports.Support)
            {
                // search in crew
                var crew = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == support.ID && x.Type == StaticData.CrewType.Support && x.UserShip == _ship.ID);
                if (crew != null)
                    continue;

                // Supports with no charges left are not offered.
                if (support.Count == 0)
                    continue;

                CrewItem reserve;
                if (ri >= _itemsReserve.Count)
                {
                    reserve = _sampleSupportReserveItem.Clone<CrewItem>();
                    // Renaming the clone's support_border button gives reserve support slots their
                    // own button name.
                    var but = reserve.gameObject.GetChild<UI.Button>("support_border");
                    but.name = "support_reserve_border";
                    reserve.OnChangeState += OnChageState;
                    _itemsReserve.Add(reserve);
                }
                else
                {
                    reserve = _itemsReserve[ri];
                }

                _lastReserveItem = reserve.gameObject;
                reserve.Setup(support);
                reserve.CrewType = StaticData.CrewType.Support;
                reserve.gameObject.SetActive(true);
                ri++;
            }
        }

        // hide other
        for (; ri < 7; ri++)
        {
            CrewItem reserve;
            if (ri >= _itemsReserve.Count)
            {
                reserve = (_filterSupport.isOn ? _sampleSupportReserveItem : _sampleReserveItem).Clone<CrewItem>();
                reserve.OnChangeState += OnChageState;
                _itemsReserve.Add(reserve);
            }
            else
            {
                reserve = _itemsReserve[ri];
            }

            _lastReserveItem = reserve.gameObject;
            reserve.HideIcon();
            reserve.gameObject.SetActive(true);
            // Empty padding slots take the current filter's kind, so a click on one keeps that
            // filter selected.
            reserve.CrewType = _filterSupport.isOn ? StaticData.CrewType.Support : _filterUnits.isOn ? StaticData.CrewType.Unit : StaticData.CrewType.Hero;
        }

        while (ri < _itemsReserve.Count)
        {
            _itemsReserve[ri++].gameObject.SetActive(false);
        }

        _sampleReserveItem.SetActive(false);
        _sampleSupportReserveItem.SetActive(false);
    }

    /// <summary>
    /// Handles a click on any slot. A dead unit in any crew opens the resurrect popup, otherwise
    /// the unit toggles between crew and reserve; a support on this ship below its capacity opens
    /// the recharge popup, otherwise it toggles likewise. Afterwards the reserve filter is switched
    /// to match the clicked slot.
    /// </summary>
    void OnChageState(CrewItem crewItem)
    {
        if (crewItem.Unit != null)
        {
            var crew = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.Type == StaticData.CrewType.Unit && x.CrewID == crewItem.Unit.ID);

            if (crewItem.Unit.Cadaver && crew != null)
            {
                _hidePopup.gameObject.SetActive(true);
                _resurect.gameObject.SetActive(true);
                // The popup is placed next to the clicked slot using the screen-scaled offset from
                // OnStart.
                _resurect.transform.position = crewItem.transform.position + _offsetResurect;
                _resurect.Show(crewItem.Unit);
            }
            else
            {
                if (crew != null)
                {
                    MoveToReserve(crewItem.Unit);
                }
                else
                {
                    MoveToCrew(crewItem.Unit);
                }
            }
        }
        else if (crewItem.Support != null)
        {
            // change
            var crew = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.Type == StaticData.CrewType.Support && x.CrewID == crewItem.Support.ID && x.UserShip == _ship.ID);
            var man = DataStorage.Supports[crewItem.Support.Support];
            if (man.Capacity > crewItem.Support.Count && crew != null)
            {
                _hidePopup.gameObject.SetActive(true);
                _recharge.gameObject.SetActive(true);
                _recharge.transform.position = crewItem.transform.position + _offsetRecharge;
                _recharge.Show(crewItem.Support);
            }
            else
            {
                if (crew != null)
                {
                    MoveToReserve(crewItem.Support);
                }
                else
                {

                    MoveToCrew(crewItem.Support);
                }
            }
        }

        // Switches the reserve filter to the kind that was clicked, so the list shows where the
        // item went. A layout without the reserve row has no filters to switch.
        if (_sampleReserveItem == null)
        {
            return;
        }
        // The captain slot is not given a CrewType in OnStart, so it is matched by reference; crew
        // and support slots were given Unit or Support there.
        if (crewItem == _capitan || crewItem.CrewType == StaticData.CrewType.Hero)
        {
            _filterHeroes.isOn = true;
        }
        else if (crewItem.CrewType == StaticData.CrewType.Unit)
        {
            _filterUnits.isOn = true;
        }
        else
        {
            _filterSupport.isOn = true;
        }
    }

    /// <summary>
    /// Fills support slots in list order with this ship's support entries, cloning extra slots when
    /// the ship holds more than the pool. Open slots left over are emptied and those past model
    /// plus ship Support are locked.
    /// </summary>
    void UpdateSupports()
    {
        _sampleSupportItem.SetActive(true);

        // iterate all ship
        var crew = DataStorage.UserCrew.Crew.Where(x => x.UserShip == _ship.ID);
        int crewIndex = 0;
        foreach (var item in crew)
        {
            if (item.Type != CrewType.Support)
                continue;

            CrewItem sup;
            if (crewIndex >= _itemsSupport.Count)
            {
                sup = _sampleSupportItem.Clone<CrewItem>();
                sup.OnChangeState += OnChageState;
                _itemsSupport.Add(sup);
            }
            else
            {
                sup = _itemsSupport[crewIndex];
            }

            // Setup receives the crew entry itself here, while the reserve passes the support
            // record.
            sup.Setup(item);
            crewIndex++;
        }

        _sampleSupportItem.SetActive(false);
        // As with the unit slots, the scroller ends at the last open support slot.
        _lastSupportItem = _itemsSupport[_shipModel.Support + _ship.Support - 1].gameObject;

        // hide other
        for (int i = Math.Min(_shipModel.Support + _ship.Support, crewIndex); i < 5; i++)
        {
            if (i >= _shipModel.Support + _ship.Support)
            {
                _itemsSupport[i].SetLocked();
            }
            else
            {
                _itemsSupport[i].HideIcon();
            }
        }
    }

    /// <summary>
    /// Full redraw that each move method calls. The reserve is skipped when the layout has no
    /// reserve row, and OnLangChanged runs last, after every slot has been filled.
    /// </summary>
    public void OnFilterChange()
    {
        UpdateCrew();
        if (_sampleReserveItem != null)
        {
            UpdateReserve();
        }
        UpdateSupports();

        OnLangChanged();
    }

    /// <summary>
    /// Turns on exactly one filter: 0 for heroes, 1 for units, 2 for supports; any other value
    /// turns all three off.
    /// </summary>
    public void SetFilter(int i)
    {
        _filterHeroes.isOn = i == 0;
        _filterUnits.isOn = i == 1;
        _filterSupport.isOn = i == 2;
    }
}
