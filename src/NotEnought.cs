/*
 * Lists the resources the player lacks for a price and offers a button to the market, or to the
 * bank when the fourth resource is short. Four RewardItem clones are made once in OnStart.
 * SetupPrice fills them in order, one per short resource, and hides the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class NotEnought : GuiScreen
{
    private GameObject _sampleItem;
    private Text _btnText;
    private string _switch;
    private List<RewardItem> _items = new List<RewardItem>();

    public NotEnought()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _sampleItem = GetChild<RewardItem>("item").gameObject;
        for (int i=0; i<4; i++)
        {
            // Four clones cover the four resources, so SetupPrice never runs past the list.
            var go = Helper.Clone<RewardItem>(_sampleItem, null);
            _items.Add(go);
        }
        _sampleItem.SetActive(false);

        _btnText = GetChild<Text>("txt_bank");
    }

    public void SetupPrice(int wood, int stone, int gold, int skull)
    {
        _btnText.text = StaticData.Language.Get("market");
        _switch = "market";
        _sampleItem.SetActive(true);
        
        var ind = 0;
        if (wood > DataStorage.UserRes.Wood)
        {
            // Each item shows the shortfall; for example, a price of 300 wood with 120 owned shows
            // 180.
            var res = _items[ind++];
            res.gameObject.SetActive(true);
            res.Setup(StaticData.RewardType.Wood, wood - DataStorage.UserRes.Wood, 0);
        }

        if (stone > DataStorage.UserRes.Stone)
        {
            var res = _items[ind++];
            res.gameObject.SetActive(true);
            res.Setup(StaticData.RewardType.Stone, stone - DataStorage.UserRes.Stone, 0);
        }

        if (gold > DataStorage.UserRes.Gold)
        {
            var res = _items[ind++];
            res.gameObject.SetActive(true);
            res.Setup(StaticData.RewardType.Gold, gold - DataStorage.UserRes.Gold, 0);
        }

        if (skull > DataStorage.UserRes.Real)
        {
            // A short fourth resource switches the target to bank, whatever else is short.
            var res = _items[ind++];
            res.gameObject.SetActive(true);
            res.Setup(StaticData.RewardType.Real, skull - DataStorage.UserRes.Real, 0);
            
            _btnText.text = StaticData.Language.Get("Bank");
            _switch = "bank";
        }

        for (; ind < _items.Count; ind++)
        {
            _items[ind].gameObject.SetActive(false); 
        }

        _sampleItem.SetActive(false);
    }

    override public void  OnBtnClick(Button btn)
    {
        var name = btn.name;
        // The screen is left first. Then only btn_bank opens the chosen target, while other
        // buttons just close the screen.
        _manager.MoveScreenBack();

        if (name == "btn_bank")
        {
            _manager.SwitchScreen(_switch, null, null);
        } 
    }

}
