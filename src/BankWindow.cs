/*
 * A GuiScreen that collects up to five BankItem children once in OnStart. Each time it is shown,
 * it turns off dragging on the main camera's CameraIsland and fills each collected item with the
 * store product whose id ends in that item's list position.
 */
using System.Collections.Generic;
using UnityEngine.UI;

class BankWindow : GuiScreen
{
    public Text BuildingName;
    private readonly List<BankItem> _items = new List<BankItem>();

    public BankWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        for (var i = 0; i < 5; i++)
        {
            var item = GetChild<BankItem>("item" + i);
            if (item != null)
            {
                _items.Add(item);
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        var cam = UnityEngine.Camera.main.GetComponent<CameraIsland>();
        if (cam != null)
        {
            UnityEngine.Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        }

        for (var i = 0; i < _items.Count; i++)
        {
            // Items are paired by list position, not by child name. If a child is missing, the
            // later items move down one slot and get the lower product id.
            var product = UM_InAppPurchaseManager.Instance.GetProductById("skulls" + i);
            if (product != null)
            {
                _items[i].Setup(product);
            }
        }
    }
}
