/*
 * Screen listing the town hall items alongside the user's resource totals. OnStart collects the
 * TawnHallItem children and the resource labels. OnShow disables camera dragging, runs Setup on
 * every item with the Grayscale material and writes the resource counts. A click on a button that
 * carries a TawnHallItem opens either a speed-up or an upgrade screen for that building type.
 */
using UnityEngine;

class TawnHallWindow : GuiScreen
{
    public Material Grayscale;
    private TawnHallItem[] _items;

    private UnityEngine.UI.Text _wood;
    private UnityEngine.UI.Text _stone;
    private UnityEngine.UI.Text _gold;
    private UnityEngine.UI.Text _skull;

    public TawnHallWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Unity's GetComponentsInChildren returns only active children here, so items that are
        // inactive at start are never set up.
        _items = GetComponentsInChildren<TawnHallItem>();
        _wood = this.GetChild<UnityEngine.UI.Text>("txt_wood");
        _stone = this.GetChild<UnityEngine.UI.Text>("txt_stone");
        _gold = this.GetChild<UnityEngine.UI.Text>("txt_gold");
        _skull = this.GetChild<UnityEngine.UI.Text>("txt_skull");
    }

    public override void OnBtnClick(UnityEngine.UI.Button btn)
    {
        if (btn.name == "btn_close")
        {
            _manager.MoveScreenBack();
        }
        else
        {
            var item = btn.GetComponent<TawnHallItem>();

            if (item != null)
            {
                if (item.IsUpgrading)
                {
                    // The screen name carries the building type's integer value after two spaces.
                    // A Building value of 3 gives "speed_up  3".
                    _manager.SwitchScreen("speed_up " + " " + (int)item.Building, null, null);
                }
                else
                {
                    _manager.SwitchScreen("upgrade " + " " + (int)item.Building, null, null);
                }
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        foreach (var item in _items)
        {
            // Items are set up again on every show, so their state reflects the current data each
            // time the screen opens.
            item.Setup(Grayscale);
        }
        ShowResources();
    }

    private void ShowResources()
    {
        _wood.text = DataStorage.UserRes.Wood.ToString();
        _stone.text = DataStorage.UserRes.Stone.ToString();
        _gold.text = DataStorage.UserRes.Gold.ToString();
        _skull.text = DataStorage.UserRes.Real.ToString();
    }
}
