/*
 * Screen that, beyond the base screen behaviour, only turns off camera dragging when shown.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

internal class ShipSkins : GuiScreen
{
    public ShipSkins()
    {
        IsOver = true;
    }

    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
    }
}
