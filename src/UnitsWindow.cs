/*
 * Army list. OnShow sorts the user's units, fills pooled cells with every non-hero unit, pads the
 * grid with empty cells and hides the remaining cells. Clicking a filled cell opens that unit's
 * info screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class UnitsWindow : GuiScreen
{
    readonly List<UnitItem> _cells = new List<UnitItem>();

    UnitItem _sampleItem;
    Text _ribbon;

    UnitItem _lastItem;

    ScrollRect _scroller;

    public UnitsWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _sampleItem = GetChild<UnitItem>("item");
        _ribbon = GetChild<Text>("txt_ribbon");
        _scroller = GetChild<ScrollRect>("scroller");
    }


    /// <summary>
    /// New cells start empty and forward clicks to OnInfo.
    /// </summary>
    void CreateCellItem()
    {
        UnitItem item = Helper.Clone(_sampleItem.gameObject).GetComponent<UnitItem>();
        item.OnInfo += OnInfo;
        _cells.Add(item);
        item.SetUnit(null, null);
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        _ribbon.text = StaticData.Language.Get("ribbon_units");
        _scroller.horizontalNormalizedPosition = 0;

        // Sorts the shared unit list in place: highest level first, and within a level, higher
        // Avatar first.
        DataStorage.UserUnits.Units.Sort((x, y) =>
            {
                var modelX = DataStorage.Units[x.Unit];
                var modelY = DataStorage.Units[y.Unit];
                if (modelY.Level == modelX.Level)
                    return modelY.Avatar - modelX.Avatar;
                return modelY.Level - modelX.Level;
            });


        // The sample stays enabled while cells are cloned from it and is hidden after both loops.
        _sampleItem.gameObject.SetActive(true);
        int idx = 0;
        foreach (UserData.UserUnit unit in DataStorage.UserUnits.Units)
        {
            StaticData.UnitModel model = DataStorage.Units.Values.FirstOrDefault(x => x.ID == unit.Unit);
            // Heroes, and units with no static model, get no cell.
            if (model == null || model.UnitType == StaticData.UnitType.Hero)
                continue;

            if (idx >= _cells.Count)
                CreateCellItem();

            UnitItem item = _cells[idx];
            item.gameObject.SetActive(true);
            idx++;
            item.SetUnit(unit, model);
            _lastItem = item;
        }

        // Shows at least 8 cells and rounds an odd count up to even: 3 units give 8 cells, and 9
        // give 10.
        int cnt = Math.Max(8, idx + idx % 2);
        for (int i = idx; i < cnt; i++)
        {
            if (idx >= _cells.Count)
                CreateCellItem();

            UnitItem item = _cells[idx];
            item.gameObject.SetActive(true);
            idx++;
            item.SetUnit(null, null);
            _lastItem = item;
        }

        _sampleItem.gameObject.SetActive(false);
        while (idx < _cells.Count)
        {
            UnitItem item = _cells[idx++];
            item.gameObject.SetActive(false);
        }
    }

    void OnInfo(UserData.UserUnit unit)
    {
        // Empty padding cells pass null, so clicking them does nothing.
        if (unit != null)
            _manager.SwitchScreen("unit_info user " + unit.ID);
    }

    void Update()
    {
        if (_lastItem != null)
            _lastItem.gameObject.ResizeScrollerContext(true);
    }
}
