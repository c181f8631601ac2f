/*
 * Drives one captain card in a crew screen: it shows the unit's portrait, name, equipment, active
 * abilities and talent points, and picks which action buttons are visible. Awake finds every child
 * widget by name, and one of the two Setup overloads must run before the click handlers are used.
 * The UserUnit overload shows an owned unit with resurrect, start, ship and shop actions. The
 * UnitModel overload shows an unowned unit with buy buttons. Equipment clicks open a shared
 * InventoryPopup, handed in through SetInventory; a chosen item is applied through CmdUnitEquip
 * and the card is redrawn. Update also redraws the card once a dead unit's resurrection timer has
 * passed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;

internal class CaptainItem : MonoBehaviour
{
    // equip items
    private EquipItem _mainHand;
    private EquipItem _offHand;
    private EquipItem _armor;

    // abilities
    private readonly AbilityItem[] _abils = new AbilityItem[3];

    // Inventory
    private InventoryPopup _inventory;

    /// <summary>
    /// Offset from a clicked equipment cell to the inventory popup, scaled from a 2560x1600
    /// reference in Awake; on a 1280x800 screen it is (5, 16.5, 0).
    /// </summary>
    private Vector3 _offsetInventory;
    /// <summary>
    /// Slot the open inventory will fill: 1 main hand, 2 off hand, 3 armor, set by the
    /// OnEquipNClick handlers and passed to CmdUnitEquip in OnEquip.
    /// </summary>
    private int _selEqupIdx;

    // Buttons
    private ButtonAnims _btnResurect;
    private ButtonAnims _btnGoldResurect;
    private Text _resurectPrice;
    private Text _goldResPrice;
    private ButtonAnims _btnStart;
    private ButtonAnims _btnBuyGold;
    private ButtonAnims _btnBuyReal;
    private ButtonAnims _btnShip;
    private ButtonAnims _btnShop;

    // data
    private UserData.UserUnit _userUnit;
    private StaticData.UnitModel _unit;
    /// <summary>
    /// Chooses which button set Setup shows; the UnitModel overload forces it to true.
    /// </summary>
    private bool _logovo;

    // chracter info
    private CrewResultItem _hero;
    private Text _goldBuyPrice;
    private Text _realBuyPrice;
    private Text _lupPoints;
    private Image _ship;
    private Text _name;

    // callbacks
    public Action<CaptainItem> OnShop;
    public Action<UserData.UserUnit> OnStart;
    public Action<CaptainItem> OnInfo;
    public Action<UserData.UserUnit> OnShip;
    public Action<UserData.UserUnit> OnLevelup;

    private void Awake()
    {
        // Skips the lookups when references are already resolved, so a repeated call leaves the
        // existing references in place.
        if (_mainHand != null)
            return;

        _mainHand = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item0");
        _offHand = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item1");
        _armor = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item2");

        _offsetInventory = new Vector3(10*Screen.width/2560f, 33*Screen.height/1600f, 0);

        _btnStart = Helper.GetChild<ButtonAnims>(gameObject, "btn_start");
        _btnResurect = Helper.GetChild<ButtonAnims>(gameObject, "btn_resurrect");
        _btnGoldResurect = Helper.GetChild<ButtonAnims>(gameObject, "btn_resurrect_gold");
        _resurectPrice = Helper.GetChild<Text>(gameObject, "txt_real");
        // Price texts are found under their buttons, so those buttons must be resolved first.
        _goldResPrice = Helper.GetChild<Text>(_btnGoldResurect.gameObject, "txt_gold");
        _hero = Helper.GetChild<CrewResultItem>(gameObject, "hero");
        _btnBuyGold = Helper.GetChild<ButtonAnims>(gameObject, "btn_buy_gold");
        _btnBuyReal = Helper.GetChild<ButtonAnims>(gameObject, "btn_buy_real");
        _btnShip = Helper.GetChild<ButtonAnims>(gameObject, "btn_ship");
        _btnShop = Helper.GetChild<ButtonAnims>(gameObject, "btn_shop");

        _goldBuyPrice = Helper.GetChild<Text>(_btnBuyGold.gameObject, "txt_gold");
        _realBuyPrice = Helper.GetChild<Text>(_btnBuyReal.gameObject, "txt_real");

        _abils[0] = Helper.GetChild<AbilityItem>(gameObject, "btn_abilities0");
        _abils[1] = Helper.GetChild<AbilityItem>(gameObject, "btn_abilities1");
        _abils[2] = Helper.GetChild<AbilityItem>(gameObject, "btn_abilities2");

        _lupPoints = Helper.GetChild<Text>(gameObject, "txt_lv_up_points");
        _ship = Helper.GetChild<Image>(gameObject, "ico_ship");
        _name = Helper.GetChild<Text>(gameObject, "txt_caption");
    }

    /// <summary>
    /// Called by the inventory popup once an item is picked; it hides the popup, equips the item
    /// into the remembered slot, then rebuilds the whole card from the updated unit.
    /// </summary>
    private void OnEquip(UserData.UserEquip userEquip)
    {
        _inventory.gameObject.SetActive(false);
        new CmdUnitEquip(_userUnit, userEquip, _selEqupIdx).DoIt();
        Setup(_userUnit, _logovo);
    }

    /// <summary>
    /// Shows an owned unit, fetching its static model by the unit's Unit id and resolving each
    /// equipped slot by item ID in the user inventory; a slot whose ID is not found is set up with
    /// null.
    /// </summary>
    public void Setup(UserData.UserUnit unit, bool logovo)
    {
        _logovo = logovo;
        _userUnit = unit;
        _unit = DataStorage.Units[_userUnit.Unit];

        // The off hand slot can only be clicked when the unit's off hand type is neither NONE nor
        // Arrow.
        _offHand.GetComponent<Button>().interactable = _unit.OffHandType != StaticData.WeaponType.NONE &&
            _unit.OffHandType != StaticData.WeaponType.Arrow;
        _mainHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x=>x.ID==_userUnit.MainHand),
            StaticData.EquipType.MainHand);
        _offHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.OffHand),
            StaticData.EquipType.OffHand);
        _armor.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.Cloth),
           StaticData.EquipType.Armor);

        _hero.Setup(_userUnit, 0, "_result");
        _name.text = StaticData.Language.Get(_unit.Title);

        // Button matrix: a dead unit shows crystal resurrection, plus gold resurrection when
        // logovo is false; a living unit shows shop, plus start when logovo is false or ship when
        // it is true. For example, a dead unit with logovo true shows only the crystal
        // resurrection button.
        _btnResurect.gameObject.SetActive(_userUnit.Cadaver);
        _btnGoldResurect.gameObject.SetActive(_userUnit.Cadaver && !logovo);
        _btnStart.gameObject.SetActive(!_userUnit.Cadaver && !_logovo);

        if (_userUnit.Cadaver)
        {
            _resurectPrice.text = _unit.ResPriceCrystals.ToString();
            _goldResPrice.text = _unit.ResPriceGold.ToString();
        }
        _btnShip.gameObject.SetActive(!_userUnit.Cadaver && _logovo);
        _btnShop.gameObject.SetActive(!_userUnit.Cadaver);
        if (!_userUnit.Cadaver)
        {
            // The shop button is painted grey while the Smithy building is at level 0 and green
            // once it is built.
            var smithy = HelperDataStorage.GetBuildinModel(StaticData.BuildingType.Smithy);
            if (smithy.Level == 0)
                _btnShop.PaintToGrey();
            else
                _btnShop.PaintToGreen();

        }

        _btnBuyGold.gameObject.SetActive(false);
        _btnBuyReal.gameObject.SetActive(false);

        _lupPoints.text = _userUnit.Talents.ToString();

        // The ship icon is shown only when some crew entry has this unit's ID as its CrewID.
        var ship = DataStorage.UserCrew.Crew.FirstOrDefault(x => x.CrewID == _userUnit.ID);
        _ship.enabled = ship != null;
        SetupAbilities();
    }

    /// <summary>
    /// Shows a unit the player does not own yet: there is no UserUnit, so equipment slots are
    /// empty, equipment and level-up clicks are ignored, and only the shop and buy buttons are
    /// offered.
    /// </summary>
    public void Setup(StaticData.UnitModel unit)
    {
        _logovo = true;
        _userUnit = null;
        _unit = unit;

        _offHand.GetComponent<Button>().interactable = _unit.OffHandType != StaticData.WeaponType.NONE &&
            _unit.OffHandType != StaticData.WeaponType.Arrow;
        _mainHand.Setup(_userUnit, null, null, StaticData.EquipType.MainHand);
        _offHand.Setup(_userUnit, null, null, StaticData.EquipType.OffHand);
        _armor.Setup(_userUnit, null, null, StaticData.EquipType.Armor);

        _hero.Setup(_unit, 0, "_result");
        _name.text = StaticData.Language.Get(_unit.Title);

        _btnResurect.gameObject.SetActive(false);
        _btnGoldResurect.gameObject.SetActive(false);
        _btnStart.gameObject.SetActive(false);
        _btnShip.gameObject.SetActive(false);
        _btnShop.gameObject.SetActive(true);
        _btnShop.PaintToGrey();
        // A buy button appears only when its price is above zero, so a unit priced only in gold
        // shows no crystal button.
        _btnBuyGold.gameObject.SetActive(_unit.PriceGold > 0);
        _btnBuyReal.gameObject.SetActive(_unit.PriceCrystals > 0);
        _goldBuyPrice.text = _unit.PriceGold.ToString();
        _realBuyPrice.text = _unit.PriceCrystals.ToString();

        _lupPoints.text = "0";
        
        SetupAbilities();
    }

    /// <summary>
    /// Fills the ability buttons from every ability linked to this unit's ID, keeping only Active
    /// ones; each goes to the array index given by its BattleSlot, which must be 0 to 2.
    /// </summary>
    private void SetupAbilities()
    {
        List< StaticData.UnitAblititiesModel> model = DataStorage.UnitAbilities.UnitAbilities.FindAll(x => x.Unit == _unit.ID);
        foreach (var ablititiesModel in model)
        {
            var ability = DataStorage.Abilities[ablititiesModel.Ability];
            if (ability.AbilityType != StaticData.AbilityType.Active)
                continue;
            _abils[ability.BattleSlot].Setup(ability);
        }
    }

    public void OnShopClick()
    {
        if (OnShop != null)
            OnShop(this);
    }

    public void OnStartClick()
    {
        if (OnStart != null)
            OnStart(_userUnit);
    }

    public void OnInfoClick()
    {
        if (OnInfo != null)
            OnInfo(this);

    }

    public void OnLevelupClick()
    {
        // Level-up is ignored on a card built from a model alone, since there is no user unit to
        // pass.
        if (OnLevelup != null && _userUnit != null)
            OnLevelup(_userUnit);
    }

    /// <summary>
    /// Checks gold first, then crystals, and stops at the first shortfall; a price of zero never
    /// blocks. The shortfall goes in the third argument for gold and the fourth for crystals, as
    /// these calls use them.
    /// </summary>
    public void OnGoldBuyClick()
    {
        if (DataStorage.UserRes.Gold < _unit.PriceGold && _unit.PriceGold > 0)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, _unit.PriceGold, 0);
            return;

        }
        if (DataStorage.UserRes.Real < _unit.PriceCrystals && _unit.PriceCrystals > 0)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _unit.PriceCrystals);
            return;
        }
        // Buys by unit id; the callback gets the bought model and shows its localized title in the
        // completion message.
        new CmdBuyUnits(_unit.ID, false,
            model =>
            {

                MessagesController.ShowMessage(string.Format(StaticData.Language.Get("inn_buy_unit_complete"), StaticData.Language.Get(model.Title)), 1);
            }).DoIt();
    }

    public void OnResClick()
    {
        if (DataStorage.UserRes.Real < _unit.ResPriceCrystals)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _unit.ResPriceCrystals);
            return;
        }
        // Resurrects for crystals (false) and redraws the card from the callback; the gold handler
        // below passes true instead.
        _userUnit.CallResurect(false, () => Setup(_userUnit, _logovo));
    }

    public void OnGoldResClick()
    {
        if (DataStorage.UserRes.Gold < _unit.ResPriceGold)
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, _unit.ResPriceGold, 0);
            return;
        }
        _userUnit.CallResurect(true, () => Setup(_userUnit, _logovo));
    }

    public void OnShipClick()
    {
        if (OnShip != null)
            OnShip(_userUnit);
    }

    public UserData.UserUnit UserUnit
    {
        get { return _userUnit; }
    }

    public StaticData.UnitModel Unit
    {
        get { return _unit; }
    }

    public void SetInventory(InventoryPopup inventory)
    {
        _inventory = inventory;
    }

    /// <summary>
    /// Rebinds the shared popup to this card and places it next to the given cell; it must run
    /// before the popup's own Setup, as the equip handlers do.
    /// </summary>
    private void ShowInventory(Transform cell)
    {
        // Clearing the delegate before adding drops handlers left by other cards that share the
        // popup, so a pick only reaches this card.
        _inventory.OnEquip = null;
        _inventory.OnEquip += OnEquip;
        _inventory.gameObject.SetActive(true);
        _inventory.transform.position = cell.position + _offsetInventory;

        var scr = _inventory.GetComponentInChildren<ScrollRect>();
        // The popup's x position is converted to the 2560-wide reference; left of 1100 it is
        // mirrored horizontally. For example, on a 1280-wide screen x = 500 gives 1000, so it
        // flips.
        if (_inventory.transform.position.x*2560f / Screen.width < 1100)
        {
            _inventory.transform.localScale = new Vector3(-1,1,1);
            scr.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            _inventory.transform.localScale = Vector3.one;
            scr.transform.localScale = Vector3.one;
        }
    }

    public void OnEquip0Click()
    {
        // Returns when the card shows an unowned model, because there is no unit to equip.
        if (_userUnit == null) return;
        _selEqupIdx = 1;
        ShowInventory(_mainHand.transform);
        _inventory.Setup(_userUnit, StaticData.EquipType.MainHand);
    }

    public void OnEquip1Click()
    {
        if (_userUnit == null) return;
        _selEqupIdx = 2;
        ShowInventory(_offHand.transform);
        _inventory.Setup(_userUnit, StaticData.EquipType.OffHand);
    }

    public void OnEquip2Click()
    {
        if (_userUnit == null) return;
        _selEqupIdx = 3;
        ShowInventory(_armor.transform);
        _inventory.Setup(_userUnit, StaticData.EquipType.Armor);
    }


    void Update()
    {
        // Runs only for a dead unit whose resurrection timer is set (above zero) and earlier than
        // now; it then marks the unit alive locally, clears the timer and redraws.
        if (_userUnit != null && _userUnit.Cadaver && _userUnit.ResTimer > 0 && _userUnit.ResTimer < UnixTimeStamp.TimeStamp)
        {
            _userUnit.Cadaver = false;
            _userUnit.ResTimer = 0;
            Setup(_userUnit, _logovo);
        }
    }
}
