/*
 * On start, adds the sample row assigned in the inspector to its cell list as the first entry, and
 * turns off camera dragging whenever it is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

internal class ShieldsWindow : GuiScreen {
    public Text BuildingName;
    public UnitItem SampleItem;

    private readonly List<UnitItem> _shopCellsList = new List<UnitItem>();

    public ShieldsWindow() {
        IsOver = true;
    }

    protected override void OnStart() {
        base.OnStart();
        _shopCellsList.Add(SampleItem);
    }

    public override void OnShow() {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
    }
}
