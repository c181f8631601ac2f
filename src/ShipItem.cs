/*
 * Drives one ship card that shows either an owned ship or a ship model offered in the shop,
 * depending on which Setup overload was called last. Awake looks up the child widgets by name.
 * Many later steps are skipped when a child was not found. Setup stores the ship or model and
 * calls Refresh, which sets every visibility flag and text from the ship, its model, its level
 * data and the shared DataStorage counts. The click handlers check resources, run commands and
 * then refresh or raise OnStart and OnDrink. Update polls the current timestamp for the repair
 * countdown, the captain's revival, the repair price and the flask counts.
 */
using UnityEngine;
using utils;
using System;
using System.Linq;
using UnityEngine.UI;

class ShipItem : MonoBehaviour
{
    private Text _name;
    private Image _fon;
    private Image _shopFon;
    private Image _lvlShadow;
    private Text _level;
    private Slider _expa;
    private Text _expaVal;
    /// <summary>
    /// Death sign, enabled only for an owned ship whose HaveCadavres returns true.
    /// </summary>
    private Image _cadavres;
    private Image _icon;
    private Text _lupPoints;
    private Text _resPrice;
    private Text _buyGoldPrice;
    private Text _buyRealPrice;
    private Text _capRes;
    private Text _capCrew;
    private Text _capSupport;
    /// <summary>
    /// Repair overlay, active while the ship's Timer lies in the future.
    /// </summary>
    private Image _repair;
    private Text _repairTime;
    private CrewItem _captain;

    private Image _btnStartGrey;

    private ButtonAnims _btnStart;
    private ButtonAnims _btnCrew;
    private ButtonAnims _btnResReal;
    private ButtonAnims _btnBuyGold;
    private ButtonAnims _btnBuyReal;
    private ButtonAnims _btnLup;

    /// <summary>
    /// Null when the card shows a shop model, and Refresh branches on that.
    /// </summary>
    private UserData.UserShip _ship;
    private StaticData.ShipModel _model;
    /// <summary>
    /// Level data for the current ship level; its RepairCost and RepairTime feed the repair price.
    /// </summary>
    private StaticData.ShipExp _exp;


    private ButtonAnims _btnFlask0;
    private ButtonAnims _btnFlask1;
    private ButtonAnims _btnFlask2;
    private Image _icoFlask0;
    private Image _icoFlask1;
    private Image _icoFlask2;
    private Text _count0;
    private Text _count1;
    private Text _count2;

    /// <summary>
    /// Shared by every ShipItem. Below 1 means no name is pending. Otherwise it holds the 1-based
    /// name number offered to the next purchase, and it is reset to 0 once a buy command is sent.
    /// </summary>
    static private int _newShipName;

    /// <summary>
    /// OnStart receives this card from OnStartClick; OnDrink fires after a box was used and the
    /// card refreshed.
    /// </summary>
    public Action<ShipItem> OnStart;
    public Action OnDrink;

    void Awake()
    {
        // A non-null _icon means the children were already looked up, so the lookups are skipped.
        if (_icon != null)
        {
            return;
        }

        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _fon = Helper.GetChild<Image>(gameObject, "fon");
        _shopFon = Helper.GetChild<Image>(gameObject, "fon_shop");
        _lvlShadow = Helper.GetChild<Image>(gameObject, "shadow");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _expa = Helper.GetChild<Slider>(gameObject, "expa");
        _expaVal = Helper.GetChild<Text>(gameObject, "txt_expa_val");
        _cadavres = Helper.GetChild<Image>(gameObject, "sign_death");
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _lupPoints = Helper.GetChild<Text>(gameObject, "txt_lv_up_points");
        _capRes = Helper.GetChild<Text>(gameObject, "txt_capacity_count");
        _capCrew = Helper.GetChild<Text>(gameObject, "txt_capacity_hold");
        _capSupport = Helper.GetChild<Text>(gameObject, "txt_support_count");
        _captain = Helper.GetChild<CrewItem>(gameObject, "captain");
        _btnStartGrey = Helper.GetChild<Image>(gameObject, "btn_start_grey");
        _btnStart = Helper.GetChild<ButtonAnims>(gameObject, "btn_start");
        _btnCrew = Helper.GetChild<ButtonAnims>(gameObject, "btn_crew");
        _btnResReal = Helper.GetChild<ButtonAnims>(gameObject, "btn_resurrect");
        _btnBuyGold = Helper.GetChild<ButtonAnims>(gameObject, "btn_build");
        _btnBuyReal = Helper.GetChild<ButtonAnims>(gameObject, "btn_buy_real");
        _btnLup = Helper.GetChild<ButtonAnims>(gameObject, "lv_up_points");

        // The price texts are children of their buttons, so they are looked up only when the
        // button exists.
        if (_btnResReal != null)
        {
            _resPrice = Helper.GetChild<Text>(_btnResReal.gameObject, "txt_real");
        }

        if (_btnBuyGold != null)
        {
            _buyGoldPrice = Helper.GetChild<Text>(_btnBuyGold.gameObject, "txt_gold");
            _buyRealPrice = Helper.GetChild<Text>(_btnBuyReal.gameObject, "txt_real");
        }

        _repair = Helper.GetChild<Image>(gameObject, "cadaver");
        _repairTime = Helper.GetChild<Text>(gameObject, "txt_repair_timer");

        _btnFlask0 = Helper.GetChild<ButtonAnims>(gameObject, "btn_up1");
        _btnFlask1 = Helper.GetChild<ButtonAnims>(gameObject, "btn_up2");
        _btnFlask2 = Helper.GetChild<ButtonAnims>(gameObject, "btn_up3");

        // The flask icons and counts live under the flask buttons. Refresh and Update test only
        // _btnFlask0 and _count0 for the whole set.
        if (_btnFlask0 != null)
        {
            _icoFlask0 = Helper.GetChild<Image>(_btnFlask0.gameObject, "icon");
            _icoFlask1 = Helper.GetChild<Image>(_btnFlask1.gameObject, "icon");
            _icoFlask2 = Helper.GetChild<Image>(_btnFlask2.gameObject, "icon");

            _count0 = Helper.GetChild<Text>(_btnFlask0.gameObject, "txt_col");
            _count1 = Helper.GetChild<Text>(_btnFlask1.gameObject, "txt_col");
            _count2 = Helper.GetChild<Text>(_btnFlask2.gameObject, "txt_col");
        }

    }

    /// <summary>
    /// Binds an owned ship, reads its level data and finds its model in DataStorage.Ships by the
    /// ship's Ship key.
    /// </summary>
    public void Setup(UserData.UserShip ship)
    {
        _ship = ship;
        _exp = _ship.GetExp();
        _model = DataStorage.Ships[_ship.Ship];

        Refresh();
    }

    /// <summary>
    /// Shop mode: clearing _ship makes Refresh take the purchase branch. A name is chosen only when
    /// none is pending, so shop cards share one candidate until a purchase resets it.
    /// </summary>
    public void Setup(StaticData.ShipModel model)
    {
        _ship = null;
        _model = model;

        if (_newShipName < 1)
        {
            int count = DataStorage.GetConstant("ShipsNamesCount", 1);
            // With int arguments Random.Range excludes the upper bound, so the index runs from 0
            // to count-1.
            _newShipName = UnityEngine.Random.Range(0, count);
            // Starts from a random index and steps forward with wraparound until no owned ship
            // uses index+1. Example with count 5, start 3 and names 4 and 5 taken: 3 -> 4 -> 0,
            // giving name 1. If every name is taken, the search stops after one round and keeps
            // the name it started from.
            for (var tries = count; tries > 0 && DataStorage.UserShips.Ships.FirstOrDefault(x => x.Name == _newShipName+1) != null; tries--)
            {
                _newShipName = (1+_newShipName)%count;
            }

            // Turns the 0-based index into the 1-based number that owned ships' Name is compared
            // against and that the SHIP_NAME_ key uses; being at least 1, it also stops the next
            // Setup from choosing again.
            _newShipName++;
        }
        Refresh();
    }

    /// <summary>
    /// Derives every visibility from whether _ship is set, so switching modes through Setup needs
    /// no extra cleanup.
    /// </summary>
    public void Refresh()
    {
        if (_fon != null)
        {
            _fon.enabled = (_ship != null);
            _shopFon.enabled = (_ship == null);
        }

        _lvlShadow.gameObject.SetActive(_ship != null);
        _expa.gameObject.SetActive(_ship != null);

        if (_captain != null)
        {
            _captain.gameObject.SetActive(_ship != null);
        }

        // The repair overlay is handled only on cards that have a resurrect price text.
        if (_resPrice != null)
        {
            _repair.gameObject.SetActive(_ship != null && _ship.Timer > UnixTimeStamp.TimeStamp);
        }
  
        if (_ship != null)
        {
            // The level may have changed since Setup, so the repair data is read again.
            _exp = _ship.GetExp();
            if (_name != null)
            {
                _name.text = StaticData.Language.Get("SHIP_NAME_" + _ship.Name);
            }

            _level.text = _ship.Level.ToString();
            if (_expaVal != null)
            {
                // GetExp().Exp is the threshold for the current level; with Exp 30 and a threshold
                // of 100 this shows 30/100, and the slider below sits at 30 of 100.
                _expaVal.text = _ship.Exp + "/" + _ship.GetExp().Exp;
            }

            _expa.maxValue = _ship.GetExp().Exp;
            _expa.value = _ship.Exp;

            if (_lupPoints != null)
            {
                _lupPoints.text = _ship.Talents.ToString();
            }

            if (_captain != null)
            {
                _capRes.text = _ship.GetHoldRes().ToString();
                // Capacity is the model's base plus the ship's own bonus; 3 units with base 4 and
                // bonus 2 show 3/6.
                _capCrew.text = _ship.CrewCount(StaticData.CrewType.Unit) + "/" + (_model.Capacity + _ship.Capacity);
                _capSupport.text = _ship.CrewCount(StaticData.CrewType.Support) + "/" + (_model.Support + _ship.Support);

                _captain.Setup(_ship.GetCaptain());
            }

            if (_resPrice != null)
            {
                _resPrice.text = _exp.RepairCost.ToString();
            }

            if (_btnFlask0 != null)
            {
                // Each flask button and its icon are enabled only while the user holds at least
                // one box of that size.
                _btnFlask0.interactable = DataStorage.UserTools.SmallCount > 0;
                _icoFlask0.enabled = DataStorage.UserTools.SmallCount > 0;
                _btnFlask1.interactable = DataStorage.UserTools.MediumCount > 0;
                _icoFlask1.enabled = DataStorage.UserTools.MediumCount > 0;
                _btnFlask2.interactable = DataStorage.UserTools.BigCount > 0;
                _icoFlask2.enabled = DataStorage.UserTools.BigCount > 0;
            }

            // The sprite name comes from the ship's GetPrefub. Shop cards always use the barkas1
            // sprite.
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Ships/" + _ship.GetPrefub());
        }
        else
        {
            if (_name != null)
            {
                // Uses the pending name number, which is the same number that CmdShipBuy receives.
                _name.text = StaticData.Language.Get("SHIP_NAME_" + _newShipName);            }

            _capRes.text = _model.Hold.ToString();
            // A shop ship has no crew yet, so the counts start at 0 against the model's base
            // capacity.
            _capCrew.text = "0" + "/" + _model.Capacity;
            _capSupport.text = "0" + "/" + _model.Support;
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Ships/barkas1");
        }

        if (_cadavres != null)
        {
            _cadavres.enabled = (_ship != null && _ship.HaveCadavres());
        }

        if (_btnStartGrey != null)
        {
            // The grey start shows when the ship is not under repair and the captain is missing or
            // its revival timer still runs.
            _btnStartGrey.gameObject.SetActive(_ship != null && _ship.Timer <= UnixTimeStamp.TimeStamp 
                                                && (_captain.Unit == null || _captain.Unit != null && _captain.Unit.ResTimer > UnixTimeStamp.TimeStamp));
            // The active start needs a repaired ship and a captain who is either not a cadaver or
            // whose revival time has passed.
            _btnStart.gameObject.SetActive(_ship != null && _ship.Timer <= UnixTimeStamp.TimeStamp && _captain.Unit != null && (!_captain.Unit.Cadaver || !(_captain.Unit.ResTimer > UnixTimeStamp.TimeStamp)));
            _btnCrew.gameObject.SetActive(_ship != null);
            _btnBuyGold.gameObject.SetActive(_ship == null);
            _btnBuyReal.gameObject.SetActive(_ship == null);
            // The prices come from the model and are written in both modes, although only shop
            // cards show the buy buttons.
            _buyGoldPrice.text = _model.GoldCost.ToString();
            _buyRealPrice.text = _model.RealCost.ToString();
        }

        if (_btnResReal != null)
        {
            _btnResReal.gameObject.SetActive(_ship != null && _ship.Timer > UnixTimeStamp.TimeStamp);
            if (_btnLup)
            {
                // For an owned ship the level-up button shows only while the resurrect button, set
                // just above, is hidden, that is, while the ship is not under repair.
                _btnLup.gameObject.SetActive(_ship != null && !_btnResReal.gameObject.activeSelf);
            }
        }
    }

    public void OnCrewClick()
    {
        // The screen key is followed by the ship ID, so this handler needs an owned ship.
        ScreenManager.Instance.SwitchScreen("map_ship  " + _ship.ID);
    }

    public void OnGoldBuyClick()
    {
        // The gold check is done here first; on a shortfall the message gets the cost in its gold
        // slot and no command is sent.
        if (DataStorage.UserRes.Gold < _model.GoldCost)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, _model.GoldCost, 0);
            return;
        }

        // Setup is passed as the command's callback. The pending name is cleared right after the
        // call, not when the command completes.
        new CmdShipBuy(_model.ID, false, _newShipName, Setup).DoIt();
        _newShipName = 0;
    }

    public void OnRealBuyClick()
    {
        if (DataStorage.UserRes.Real < _model.RealCost)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _model.RealCost);
            return;
        }

        new CmdShipBuy(_model.ID, true, _newShipName, Setup).DoIt();
        _newShipName = 0;
    }

    public void OnResurectClick()
    {
        // The price scales with the remaining repair time plus 1. With 300 s left, RepairCost 10
        // and RepairTime 600 it is 1 + round(5) = 6, so it is at least 1 even near the end.
        int price = 1 + Mathf.RoundToInt((float) ((_ship.Timer - UnixTimeStamp.TimeStamp)*_exp.RepairCost)/_exp.RepairTime);
        if (DataStorage.UserRes.Real < price)
        {
            MessagesController.ShowMessage(string.Format(StaticData.Language.Get("not_enought_resources")), 3f);
            return;
        }

        // The price computed here is sent with the command, then the card is redrawn.
        new CmdShipRepair(_ship, price).DoIt();

        Refresh();
    }

    public void OnStartClick()
    {
        if (OnStart != null)
        {
            OnStart(this);
        }
    }

    public void OnUpgradeClick()
    {
        ScreenManager.Instance.SwitchScreen("ship_up  " + _ship.ID);
    }

    public void OnUseSmallBox()
    {
        // At the last ship level no box is used and only a message is shown.
        if (DataStorage.IsLastShipLevel(_ship))
        {
            MessagesController.ShowMessage(StaticData.Language.Get("max_level"), 3f);
            return;
        }

        // The size string picks the box. The card refreshes before OnDrink so listeners see the
        // new state.
        new CmdShipUseBox(_ship, "small").DoIt();
        Refresh();

        if (OnDrink != null)
        {
            OnDrink();
        }
    }

    public void OnUseMediumBox()
    {
        if (DataStorage.IsLastShipLevel(_ship))
        {
            MessagesController.ShowMessage(StaticData.Language.Get("max_level"), 3f);
            return;
        }

        // Same as OnUseSmallBox with the medium box.
        new CmdShipUseBox(_ship, "medium").DoIt();
        Refresh();

        if (OnDrink != null)
        {
            OnDrink();
        }
    }

    public void OnUseBigBox()
    {
        if (DataStorage.IsLastShipLevel(_ship))
        {
            MessagesController.ShowMessage(StaticData.Language.Get("max_level"), 3f);
            return;
        }

        // Same as OnUseSmallBox with the big box.
        new CmdShipUseBox(_ship, "big").DoIt();
        Refresh();

        if (OnDrink != null)
        {
            OnDrink();
        }
    }

    /// <summary>
    /// Polls every frame because the repair and revival timers are compared against the current
    /// timestamp.
    /// </summary>
    void Update()
    {
        if (_captain != null)
        {
            // When the captain's revival time has passed, the units are requested from the server,
            // Cadaver is cleared locally so this fires once, and the card refreshes to swap the
            // start buttons.
            if (_captain.Unit != null && _captain.Unit.Cadaver && _captain.Unit.ResTimer <= UnixTimeStamp.TimeStamp)
            {
                Net.Request("user/units", delegate { }, string.Empty, null);
                _captain.Unit.Cadaver = false;
                Refresh();
            }
        }

        // A Timer above 0 means a repair is pending. Setting it to 0 when it expires ends this
        // branch after a single Refresh.
        if (_ship != null && _ship.Timer > 0)
        {
            if (_ship.Timer <= UnixTimeStamp.TimeStamp)
            {
                _ship.Timer = 0;
                Refresh();
            }
            else
            {
                _repairTime.text = string.Format(StaticData.Language.Get("battle_ship_repair_time"), UnixTimeStamp.GetDottedTimeSpan(_ship.Timer));
                // Same formula as OnResurectClick, so the shown price matches what a click in the
                // same second charges.
                int price = 1 + Mathf.RoundToInt((float)((_ship.Timer - UnixTimeStamp.TimeStamp) * _exp.RepairCost) / _exp.RepairTime);
                _resPrice.text = price.ToString();
            }
        }

        if (_count0 != null)
        {
            // The counts are shown as, for example, x3 and reread each frame from the shared tools
            // data.
            _count0.text = "x" + (DataStorage.UserTools.SmallCount);
            _count1.text = "x" + (DataStorage.UserTools.MediumCount);
            _count2.text = "x" + (DataStorage.UserTools.BigCount);
        }
    }

    /// <summary>
    /// Null for a shop card.
    /// </summary>
    public UserData.UserShip Ship
    {
        get { return _ship; }
    }

    public StaticData.ShipModel Model
    {
        get { return _model; }
    }
}
