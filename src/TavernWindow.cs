/*
 * Lists units for sale as a grid of shop cells, cloned from one template cell and reused across
 * showings. OnShow filters and sorts the unit catalogue, fills one cell per unit, pads with empty
 * cells to an even count of at least eight, and hides the rest of the pool. A cell's buy event
 * runs OnBuy's checks in order (inn level, camp space, gold) before sending the purchase command.
 * Its info event opens the unit info screen. Update resizes the scroll content every frame so it
 * reaches the last cell in use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using StaticData;
using UnityEngine.UI;

class TavernWindow : GuiScreen
{
    /// <summary>
    /// Pool of cloned cells, reused by index on each OnShow; cells past the current count are
    /// hidden, not destroyed.
    /// </summary>
    private readonly List<ShopCell> _shopCells = new List<ShopCell>();
    private Text _caption;
    private ShopCell _sampleItem;
    /// <summary>
    /// Last cell in use; Update sizes the scroller to reach it.
    /// </summary>
    private GameObject _lastItem;
    #region Public methods

    public TavernWindow()
    {
        IsOver = true;
    }

    
    protected override void OnStart()
    {
        base.OnStart();

        _sampleItem = GetComponentInChildren<ShopCell>();
        _caption = GetChild<Text>("txt_ribbon");
    }

    public override void OnShow()
    {
        base.OnShow();

        // Island camera dragging is turned off while the shop is open; nothing here turns it back
        // on.
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        _caption.text = Language.Get("buy_units_info");

        // The template is active only while this method runs and is hidden at the end, so it never
        // shows as a cell itself.
        _sampleItem.gameObject.SetActive(true);

        List<UnitModel> list = DataStorage.Units.Values.ToList();
        // The subtraction comparer sorts ascending by RestrictionValue, so restriction values 5,
        // 1, 2 come out as 1, 2, 5.
        list.Sort((x, y) => x.RestrictionValue - y.RestrictionValue);
        int counter = 0;

        foreach(UnitModel unit in list)
        {
            // Skipped: units with neither price, units that are not inn soldiers when the tag is
            // "units", and adventure units whose adventure lacks its first star.
            if(unit.PriceGold == 0 && unit.PriceCrystals == 0) continue;
            if (_showTag == "units" && unit.ShopType != ShopType.InnSoldiers) continue;
            if (unit.AdventureId > 0 && !DataStorage.UserAdventures.Have(unit.AdventureId, AdvStars.First)) continue;
            ShopCell ic;
            if (counter >= _shopCells.Count)
            {
                ic = Helper.Clone(_sampleItem.gameObject).GetComponent<ShopCell>();
                ic.OnInfo += OnInfo;
                ic.OnBuy += OnBuy;
                _shopCells.Add(ic);
            }
            else ic = _shopCells[counter];
            ic.gameObject.SetActive(true);
            ic.SetUnit(unit);
            counter++;
        }

        // Pads to an even count of at least eight: 3 units give 8 cells, 9 give 10, 12 stay 12.
        int minCount = Math.Max(8, counter + counter % 2);
        for(int i = counter; i < minCount; i++)
        {
            ShopCell ic;
            if (counter >= _shopCells.Count)
            {
                ic = Helper.Clone(_sampleItem.gameObject).GetComponent<ShopCell>();
                ic.OnInfo += OnInfo;
                ic.OnBuy += OnBuy;
                _shopCells.Add(ic);
            }
            else ic = _shopCells[counter];
            ic.gameObject.SetActive(true);
            ic.SetUnit(null);
            counter++;
        }

        // counter is at least 8 here, so this index is in range.
        _lastItem = _shopCells[counter - 1].gameObject;

        for (int i = counter; i < _shopCells.Count; i++) 
            _shopCells[i].gameObject.SetActive(false);

        _sampleItem.gameObject.SetActive(false);
    }

    void OnBuy(UnitModel unit)
    {
        int innLevel = UserData.UserBuilding.GetBuildingLevelOfType(BuildingType.Inn);
        if (unit.RestrictionType == RestrictionType.NeedInn 
            && innLevel < unit.RestrictionValue)
        {
            MessagesController.ShowMessage(string.Format(Language.Get("inn_restriction_message"),
                unit.RestrictionValue), 3.0f);
            return;
        }
        if (unit.UnitType != UnitType.Hero)
        {
            BuildingModel camp = HelperDataStorage.GetBuildinModel(BuildingType.Camp);
            // Only non-heroes count against camp capacity: with capacity 10 and 12 owned units of
            // which 2 are heroes, 10 <= 10 blocks the purchase.
            if (camp.CapacityUnits <= DataStorage.UserUnits.Units.Count - HelperDataStorage.GetHeroesCount())
            {
                MessagesController.ShowMessage(Language.Get("inn_overflow_message"), 3.0f);
                return;
            }
        }
        if (unit.PriceGold > DataStorage.UserRes.Gold)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, unit.PriceGold, 0);
            return;
        }
        // Reached only after all three checks pass; OnCompleteBuy then shows the success message.
        new CmdBuyUnits(unit.ID, false, OnCompleteBuy).DoIt();

    }

    void OnCompleteBuy(UnitModel model)
    {
        MessagesController.ShowMessage(string.Format(Language.Get("inn_buy_unit_complete"), Language.Get(model.Title))
            , 1.0f);
    }

    void OnInfo(UnitModel unitModel)
    {
        _manager.SwitchScreen("unit_info  " + unitModel.ID, null, null);
    }

    public override void OnBtnClick(Button btn)
    {
        MessagesController.Hide();
        base.OnBtnClick(btn);
    }
    #endregion

    #region Private methods
    void Update()
    {
        if (_lastItem != null) Helper.ResizeScrollerContext(_lastItem, true);
    }

    #endregion
}
