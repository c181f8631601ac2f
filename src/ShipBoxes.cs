/*
 * Shows the player's ships in pooled rows, sorted by level from highest to lowest, plus three
 * toolbox slots (small, medium, big), each with its XP bonus, owned count, cooldown timer and
 * whether more may be bought. Clicking a slot that still has purchases left opens a buy popup with
 * a counter running from 1 to that allowance and the total price. Buying checks gold, runs
 * CmdBuyToolBox and redraws the whole screen through OnShow. Update counts down each slot's
 * cooldown, and when one expires it clears that slot's timer and bought count locally and redraws.
 */
using StaticData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class ShipBoxes : GuiScreen
{
    private readonly List<ShipItem> _items = new List<ShipItem>();
    private GameObject _sampleItem;
    private GameObject _lastItem;
    /// <summary>
    /// Per-slot widgets, indexed 0 small, 1 medium, 2 big, taken in OnStart from the children of
    /// the buttons "expa0" to "expa2".
    /// </summary>
    private readonly Text[] _bonus = new Text[3];
    private readonly Text[] _count = new Text[3];
    private readonly Text[] _timer = new Text[3];
    private readonly Image[] _lock = new Image[3];
    private readonly Image[] _plus = new Image[3];

    private GameObject _hidePopup;
    public GameObject PopupBuy;
    private Image _buyIcon;
    private Text _buyCaption;
    private Text _buyCounter;
    private Text _buyPrice;
    /// <summary>
    /// Selected toolbox kind: 1 small, 2 medium, any other value is treated as big.
    /// </summary>
    private int _curFlask;

    public ShipBoxes()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        _sampleItem = GetChild<ShipItem>("item").gameObject;
        _sampleItem.SetActive(false);

        // Shown and hidden together with the buy popup; clicking it runs HidePopups.
        _hidePopup = GetButton("btn_hide_popup").Obj.gameObject;

        for (int i = 0; i < 3; i++)
        {
            var item = GetButton("expa" + i).Obj.gameObject;
            _bonus[i] = Helper.GetChild<Text>(item, "txt_bonus");
            _count[i] = Helper.GetChild<Text>(item, "txt_col");
            _timer[i] = Helper.GetChild<Text>(item, "txt_timer");
            _lock[i] = Helper.GetChild<Image>(item, "shadow_timer");
            _plus[i] = Helper.GetChild<Image>(item, "plus");
        }

        _buyIcon = Helper.GetChild<Image>(PopupBuy, "ico_expa");
        _buyCaption = Helper.GetChild<Text>(PopupBuy, "txt_caption");
        _buyCounter = Helper.GetChild<Text>(PopupBuy, "txt_counter");
        _buyPrice = Helper.GetChild<Text>(PopupBuy, "txt_skull");
    }

    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        // Creates empty tool data when none is loaded, so the reads below have an object to read.
        if (DataStorage.UserTools == null)
        {
            DataStorage.UserTools = new UserData.UserPotions();
        }

        _sampleItem.gameObject.SetActive(true);

        var shipsList = DataStorage.UserShips.Ships.ToList();
        // Highest level first: ships of level 3 and 7 are listed as 7, then 3.
        shipsList.Sort((x, y) => y.Level - x.Level);

        int cell = 0;
        foreach (var ship in shipsList)
        {
            ShipItem item;

            if (cell >= _items.Count)
            {
                item = Helper.Clone<ShipItem>(_sampleItem);
                _items.Add(item);
            }
            else
            {
                item = _items[cell];
            }

            item.gameObject.SetActive(true);
            cell++;

            item.Setup(ship);
            // Remembered so Update can size the scroll content to the last row.
            _lastItem = item.gameObject;
        }

        _sampleItem.gameObject.SetActive(false);

        // Hides pooled rows left over from an earlier, longer ship list.
        while (cell < _items.Count)
        {
            ShipItem item = _items[cell++];
            item.gameObject.SetActive(false);
        }

        // A missing constant gives a limit of 0, which keeps the plus marker off and the buy popup
        // closed.
        int maxBuySmall = DataStorage.GetConstant("ToolsSmallMaxBuy", 0);
        int maxBuyMedium = DataStorage.GetConstant("ToolsMediumMaxBuy", 0);
        int maxBuyBig = DataStorage.GetConstant("ToolsBigMaxBuy", 0);

        // The lock shows only when the whole allowance is used and a cooldown is still running:
        // limit 5, bought 5 and timer set means locked.
        _lock[0].gameObject.SetActive(DataStorage.UserTools.SmallBuy == maxBuySmall && DataStorage.UserTools.SmallTimer > 0);
        _lock[1].gameObject.SetActive(DataStorage.UserTools.MediumBuy == maxBuyMedium && DataStorage.UserTools.MediumTimer > 0);
        _lock[2].gameObject.SetActive(DataStorage.UserTools.BigBuy == maxBuyBig && DataStorage.UserTools.BigTimer > 0);

        // The plus marker shows while purchases remain under the limit.
        _plus[0].enabled = DataStorage.UserTools.SmallBuy < maxBuySmall;
        _plus[1].enabled = DataStorage.UserTools.MediumBuy < maxBuyMedium;
        _plus[2].enabled = DataStorage.UserTools.BigBuy < maxBuyBig;

        int bonusSmall = DataStorage.GetConstant("ToolsSmallExp", 0);
        int bonusMedium = DataStorage.GetConstant("ToolsMediumExp", 0);
        int bonusBig = DataStorage.GetConstant("ToolsBigExp", 0);

        _bonus[0].text = Helper.Signed(bonusSmall);
        _bonus[1].text = Helper.Signed(bonusMedium);
        _bonus[2].text = Helper.Signed(bonusBig);

        _count[0].text = DataStorage.UserTools.SmallCount.ToString();
        _count[1].text = DataStorage.UserTools.MediumCount.ToString();
        _count[2].text = DataStorage.UserTools.BigCount.ToString();

        // Closes any open buy popup on every redraw, including the one that follows a purchase.
        HidePopups();
    }

    /// <summary>
    /// Refreshes every pooled row, hidden ones included, and rewrites the three owned counts.
    /// </summary>
    private void OnDrink()
    {
        foreach (var item in _items)
        {
            item.Refresh();
        }

        _count[0].text = DataStorage.UserTools.SmallCount.ToString();
        _count[1].text = DataStorage.UserTools.MediumCount.ToString();
        _count[2].text = DataStorage.UserTools.BigCount.ToString();
    }

    private void HidePopups()
    {
        _hidePopup.SetActive(false);
        PopupBuy.SetActive(false);
    }

    private void OnUpgrade(UserData.UserUnit userUnit)
    {
        var model = DataStorage.Units[userUnit.Unit];
        if (model.Level % 10 != 0)
        {
            // Names the next multiple of ten above the level: level 23 gives 23 / 10 * 10 + 10 =
            // 30.
            MessagesController.ShowMessage(StaticData.Language.Get("params_min_unit_level") + " " + ((model.Level / 10 * 10) + 10), 3f);
            return;
        }
    }

    public override void OnBtnClick(Button btn)
    {
        // Any click first hides a message that is on screen.
        MessagesController.Hide();
        if (btn.name == "btn_hide_popup")
        {
            HidePopups();
        }
        else if (btn.name.StartsWith("expa"))
        {
            // The value Helper.Parse reads from the button name, plus one, becomes the selected
            // kind.
            _curFlask = Helper.Parse(btn.name) + 1;
            // The popup opens only while purchases remain, and its counter starts at 1.
            if (GetCurFlaskBuyLimit() > 0)
            {
                _hidePopup.SetActive(true);
                PopupBuy.SetActive(true);
                _buyIcon.sprite = ResourcesStorage.GetSprite("GUI/Flask/tools" + _curFlask);
                _buyCaption.text = StaticData.Language.Get(_curFlask == 1 ? "small_ship_toolbox" : (_curFlask == 2 ? "medium_ship_toolbox" : "big_ship_toolbox"));
                _buyCounter.text = "1";
                UpdateCurPrice();
            }
        }
        else if (btn.name == "btn_minus")
        {
            // The counter text itself holds the amount; it is read back, stepped and written, and
            // is kept at 1 or more.
            int val = Helper.Parse(_buyCounter.text);
            if (val > 1)
            {
                _buyCounter.text = (val - 1).ToString();
                UpdateCurPrice();
            }
        }
        else if (btn.name == "btn_plus")
        {
            int val = Helper.Parse(_buyCounter.text);
            // The upper bound is the remaining allowance, read again on each click.
            if (val < GetCurFlaskBuyLimit())
            {
                _buyCounter.text = (val + 1).ToString();
                UpdateCurPrice();
            }
        }
        else if (btn.name == "btn_max")
        {
            _buyCounter.text = GetCurFlaskBuyLimit().ToString();
            UpdateCurPrice();
        }
        else if (btn.name == "btn_buy")
        {
            // Total = count × unit price, with 1 when the constant is missing; 3 boxes at 20 gold
            // cost 60, which is then compared with the player's gold.
            int count = Helper.Parse(_buyCounter.text);
            int all;
            if (_curFlask == 1)
            {
                all = count*DataStorage.GetConstant("ToolsSmallPrice", 1);
            }
            else if (_curFlask == 2)
            {
                all = count*DataStorage.GetConstant("ToolsMediumPrice", 1);
            }
            else
            {
                all = count*DataStorage.GetConstant("ToolsBigPrice", 1);
            }
            if (all > DataStorage.UserRes.Gold)
            {
                // Without enough gold only a message is shown and nothing is bought.
                MessagesController.ShowNotEnoughtForPrice(0, 0, all, 0);
            }
            else
            {
                // The popup is closed and OnShow redraws counts, locks and limits from the updated
                // data.
                new CmdBuyToolBox(_curFlask, count).DoIt();
                HidePopups();
                OnShow();
            }
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Shows counter × unit price for the selected kind in the popup.
    /// </summary>
    private void UpdateCurPrice()
    {
        int price;
        if (_curFlask == 1)
        {
            price = DataStorage.GetConstant("ToolsSmallPrice", 1);
        }
        else if (_curFlask == 2)
        {
            price = DataStorage.GetConstant("ToolsMediumPrice", 2);
        }
        else
        {
            price = DataStorage.GetConstant("ToolsBigPrice", 3);
        }

        _buyPrice.text = (Helper.Parse(_buyCounter.text)*price).ToString();
    }

    private void Update()
    {
        // After resizing the scroll content, each of the three cooldowns is handled on its own.
        Helper.ResizeScrollerContext(_lastItem, true);

        if (DataStorage.UserTools.SmallTimer > 0)
        {
            // The timer holds an expiry Unix timestamp; once it has passed, the cooldown and
            // bought count reset and the screen redraws; until then the remaining time is shown.
            if (DataStorage.UserTools.SmallTimer < UnixTimeStamp.TimeStamp)
            {
                DataStorage.UserTools.SmallTimer = 0;
                DataStorage.UserTools.SmallBuy = 0;
                OnShow();
            }
            else
            {
                _timer[0].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserTools.SmallTimer);
            }
        }

        if (DataStorage.UserTools.MediumTimer > 0)
        {
            if (DataStorage.UserTools.MediumTimer < UnixTimeStamp.TimeStamp)
            {
                DataStorage.UserTools.MediumTimer = 0;
                DataStorage.UserTools.MediumBuy = 0;
                OnShow();
            }
            else
            {
                _timer[1].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserTools.MediumTimer);
            }
        }

        if (DataStorage.UserTools.BigTimer > 0)
        {
            if (DataStorage.UserTools.BigTimer < UnixTimeStamp.TimeStamp)
            {
                DataStorage.UserTools.BigTimer = 0;
                DataStorage.UserTools.BigBuy = 0;
                OnShow();
            }
            else
            {
                _timer[2].text = UnixTimeStamp.GetDottedTimeSpan(DataStorage.UserTools.BigTimer);
            }
        }
    }

    /// <summary>
    /// Remaining purchases are the limit constant minus those already bought; 0 or less keeps the
    /// buy popup from opening.
    /// </summary>
    private int GetCurFlaskBuyLimit()
    {
        if (_curFlask == 1)
        {
            return DataStorage.GetConstant("ToolsSmallMaxBuy", 0) - DataStorage.UserTools.SmallBuy;
        }

        if (_curFlask == 2)
        {
            return DataStorage.GetConstant("ToolsMediumMaxBuy", 0) - DataStorage.UserTools.MediumBuy;
        }

        return DataStorage.GetConstant("ToolsBigMaxBuy", 0) - DataStorage.UserTools.BigBuy;
    }
}
