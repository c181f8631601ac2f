/*
 * Runs the hero equipment shop: a list of hero cards, filter toggles, a grid of buyable equipment
 * and a detail panel with buy buttons. OnShow builds the hero cards and picks one. SelectCap fills
 * the hero's three equipped slots and calls OnFilterChanged, which rebuilds the grid and selects
 * its first item when none is selected. OnInfo and OnInfoEquip keep at most one of a shop item or
 * an equipped item selected, and both feed ShowParams. The buy buttons lead to OnBuySelItem, which
 * checks the price and inventory room before sending CmdBuyEquip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class ShopWindow : GuiScreen
{
  private GameObject _heroSample;
  private GameObject _lastCap;
  private Toggle _mainHand;
  private Toggle _offHand;
  private Toggle _armor;
  private Toggle _flask;
  private Pager _mainPager;
  private GridLayoutGroup _equips;
  private GridLayoutGroup _flasks;
  private GameObject _sampleItem;
  /// <summary>
  /// Pool of hero cards cloned from _heroSample; it only grows, and unused cards are hidden.
  /// </summary>
  private readonly List<ShopCaptain> _captains = new List<ShopCaptain>();
  /// <summary>
  /// Pool of grid cells cloned from _sampleItem; it holds real items and placeholder cells.
  /// </summary>
  private readonly List<SmithyItem> _items = new List<SmithyItem>();
  private SmithyItem _selEquip;
  /// <summary>
  /// Slots of the current hero: 0 main hand, 1 off hand, 2 armor, as SelectCap fills them.
  /// </summary>
  private readonly EquipItem[] _eqItems = new EquipItem[3];
  private readonly EquipItem[] _eqFlasks = new EquipItem[3];
  private Text _equipName;
  private Text _equipLevel;
  private Text _equipDuration;
  private Button _hidePopup;
  private VarParams _params;
  /// <summary>
  /// Selected equipped item of the hero; it is cleared whenever _selEquip is set, and the reverse.
  /// </summary>
  private EquipItem _selUserEquip;
  private Image _ability;
  private Text _abilName;
  private Text _abilDesc;
  private VarParams _abilParams;
  private Image _priceIcon;
  private Text _resPriceVal;
  private Text _realPriceVal;
  private ShopCaptain _curCap;
  private StaticData.AbilityModel _abilModel;
  private GameObject _lastItem;
  private ScrollerWithCloser _closer;
  public GameObject Heroes;
  public GameObject EquipFilters;
  public GameObject Ships;
  public GameObject PopupAbility;
  /// <summary>
  /// Normalized scroll position waiting to be applied by Update; -1 means nothing is pending.
  /// </summary>
  private float _closurePos = -1.0f;

  protected override void OnStart()
  {
    base.OnStart();
    // Stops the island camera from being dragged while the shop is in use.
    Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
    this._heroSample = GetChild<ShopCaptain>("hero").gameObject;
    this._mainHand = GetChild<Toggle>("filter_mainhands");
    this._offHand = GetChild<Toggle>("filter_offhand");
    this._armor = GetChild<Toggle>("filter_armor");
    this._flask = GetChild<Toggle>("filter_flasks");
    this._mainPager = GetChild<Pager>("page_left");
    this._closer = GetChild<ScrollerWithCloser>("scroller_hero");
    _mainPager.OnChangeCurrent += OnChangeCurrentCap;
    this._sampleItem = GetChild<SmithyItem>("item").gameObject;
    this._equips = GetChild<GridLayoutGroup>("equip");
    this._flasks = GetChild<GridLayoutGroup>("flaks");
    for (int index = 0; index < 3; ++index)
    {
      this._eqItems[index] = GetChild<EquipItem>("btn_eq_item" + index);
      // Only the equipment slots react to selection; the flask slots are fetched but get no
      // handler.
      this._eqItems[index].OnSelect += OnInfoEquip;
      this._eqFlasks[index] = GetChild<EquipItem>("btn_flaks" + index);
    }
    _abilName = GetChild<Text>("txt_abil_name");
    _abilDesc = GetChild<Text>("txt_abil_desc");
    _abilParams = GetChild<VarParams>("ability_params");
    _equipName = GetChild<Text>("txt_sel_name");
    _equipLevel = GetChild<Text>("txt_sel_level");
    _equipDuration = GetChild<Text>("txt_sel_durability");
    // The ability popup and its hide button start hidden until btn_ability is pressed.
    this.PopupAbility.SetActive(false);
    _hidePopup = GetChild<Button>("btn_hide_popup");
    _hidePopup.gameObject.SetActive(false);
    _params = GetChild<VarParams>("params");
    _ability = GetChild<Image>("btn_ability");
    _priceIcon = GetChild<Image>("gold");
    _resPriceVal = GetChild<Text>("txt_gold");
    _realPriceVal = GetChild<Text>("txt_real");
  }

  public override void OnShow()
  {
    base.OnShow();
    // The sample is turned on while clones are made and turned off again at the end.
    _heroSample.SetActive(true);
    List<UserData.UserUnit> list = DataStorage.UserUnits.Units.FindAll(x => DataStorage.Units[x.Unit].UnitType == StaticData.UnitType.Hero);
    int index = 0;
    int selPos = 0;
    foreach (UserData.UserUnit unit in list)
    {
      if (index >= this._captains.Count)
      {
        ShopCaptain shopCaptain = Helper.Clone<ShopCaptain>(this._heroSample, null);
        this._captains.Add(shopCaptain);
      }
      this._lastCap = _captains[index].gameObject;
      this._lastCap.SetActive(true);
      this._captains[index].Setup(unit);
      // _showParam can hold either a list index or a unit ID, so both are checked against it.
      if (index == _showParam || _showParam == unit.ID)
      {
        this.SelectCap(_captains[index]);
        // Example: with 5 heroes and index 2 selected, selPos is 3 and the scroll goes to 3/5 = 0.6.
        // Selecting index 0 leaves selPos at 0, so the scroll goes to 0.
        if (index > 0)
          selPos = index + 1;
      }
      ++index;
    }
    // Cards left from a longer hero list are hidden.
    for (int i = index; i < this._captains.Count; ++i)
      this._captains[i].gameObject.SetActive(false);
    // Stored for Update to apply rather than set here, so the scroller moves on a later frame.
    _closurePos = (float) selPos / index;
    _heroSample.SetActive(false);
  }

  public override void OnBtnClick(Button btn)
  {
    // The popup shows _abilModel, which ShowParams last set from the selected equipment's ability.
    if (btn.name == "btn_ability")
    {
      PopupAbility.SetActive(true);
      _hidePopup.gameObject.SetActive(true);
      _abilName.text = StaticData.Language.Get(_abilModel.Title);
      _abilDesc.text = StaticData.Language.Get(_abilModel.Description);
      _abilParams.SetupAbility(_abilModel, _curCap.Model);
    }
    else if (btn.name == "btn_hide_popup")
    {
      PopupAbility.SetActive(false);
      _hidePopup.gameObject.SetActive(false);
    }
    else if (this._selEquip != null && btn.name.StartsWith("btn_buy_"))
      this.OnBuySelItem();
    else
      base.OnBtnClick(btn);
  }

  private void Update()
  {
    // Runs each frame so the scroll areas fit the last active hero card and the last active grid
    // cell.
    Helper.ResizeScrollerContext(_lastCap, true);
    Helper.ResizeScrollerContext(_lastItem, true);
    // A pending value is applied once, then reset to the -1 sentinel.
    if (!(this._closurePos > -0.5f))
      return;
    this._closer.horizontalNormalizedPosition = this._closurePos;
    this._closurePos = -1f;
  }

  private void OnBuySelItem()
  {
    // Only the first nonzero cost in the order wood, stone, gold, real is checked. This is the
    // same order ShowParams uses to pick the shown price.
    if (this._selEquip.Equip.WoodCost > 0)
    {
      if (!DataStorage.UserRes.HaveResources(this._selEquip.Equip.WoodCost, 0, 0))
      {
        MessagesController.ShowNotEnoughtForPrice(this._selEquip.Equip.WoodCost, 0, 0, 0);
        return;
      }
    }
    else if (this._selEquip.Equip.StoneCost > 0)
    {
      if (!DataStorage.UserRes.HaveResources(0, this._selEquip.Equip.StoneCost, 0))
      {
        MessagesController.ShowNotEnoughtForPrice(0, this._selEquip.Equip.StoneCost, 0, 0);
        return;
      }
    }
    else if (this._selEquip.Equip.GoldCost > 0)
    {
      if (!DataStorage.UserRes.HaveResources(0, 0, this._selEquip.Equip.GoldCost))
      {
        MessagesController.ShowNotEnoughtForPrice(0, 0, this._selEquip.Equip.GoldCost, 0);
        return;
      }
    }
    else if (this._selEquip.Equip.RealCost > 0 && !DataStorage.UserRes.HaveResources(0, 0, 0, this._selEquip.Equip.RealCost))
    {
      MessagesController.ShowNotEnoughtForPrice(0, 0, 0, this._selEquip.Equip.RealCost);
      return;
    }
    // A purchase needs a free unequipped slot. When the count of unequipped items reaches the
    // capacity in UserRes.Inventory, the overflow screen opens instead.
    if (DataStorage.UserInventory.CountUnequipedItems() >= DataStorage.UserRes.Inventory)
    {
      _manager.SwitchScreen("inventory overflow", null, null);
    }
    else
    {
      if (DataStorage.UserInventory.HaveUnequipedItem(this._selEquip.Equip.ID))
      {
        // Remembers the current hero's unit ID, so that OnShow, matching on unit.ID, selects this
        // hero again when it next runs.
        _showParam = this._curCap.Unit.ID;
        MessagesController.ShowConfirm(StaticData.Language.Get("confirm_buy_same_equip"), this.BuySelItem, null, true, string.Empty);
      }
      else
        this.BuySelItem();
    }
  }

  private void BuySelItem()
  {
    new CmdBuyEquip(this._selEquip.Equip).DoIt();
  }

  private void SelectCap(ShopCaptain cap)
  {
    this._curCap = cap;
    // The off-hand filter appears only for heroes with a default off hand that is not arrows. The
    // flask filter is always hidden here.
    this._offHand.gameObject.SetActive(_curCap.Model.DefaultOffHand > 0 && _curCap.Model.OffHandType != StaticData.WeaponType.Arrow);
    this._flask.gameObject.SetActive(false);
    // Find returns null when the hero has nothing in that slot, so the slot is set up empty.
    this._eqItems[0].Setup(_curCap.Unit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _curCap.Unit.MainHand), StaticData.EquipType.MainHand);
    this._eqItems[1].Setup(_curCap.Unit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _curCap.Unit.OffHand), StaticData.EquipType.OffHand);
    this._eqItems[2].Setup(_curCap.Unit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _curCap.Unit.Cloth), StaticData.EquipType.Armor);
    this._eqItems[1].gameObject.SetActive(_curCap.Model.OffHandType != StaticData.WeaponType.None && _curCap.Model.OffHandType != StaticData.WeaponType.Arrow);
    // The grid depends on the hero's weapon types, so it is rebuilt for each hero.
    this.OnFilterChanged();
    if (this._selEquip == null)
      return;
    // Refreshes the detail panel, because whether the level requirement shows depends on the new
    // hero's level.
    this.ShowParams(this._selEquip.Equip, this._selEquip.Equip != null ? this._selEquip.Equip.ChargeAmount : 0, false);
  }

  public void OnFilterChanged()
  {
    int buildingLevelOfType = UserData.UserBuilding.GetBuildingLevelOfType(StaticData.BuildingType.Smithy);
    StaticData.EquipType equipType = StaticData.EquipType.None;
    // Later toggles override earlier ones: with several on, off hand wins over armor, which wins
    // over main hand.
    if (this._mainHand.isOn)
      equipType = StaticData.EquipType.MainHand;
    if (this._armor.isOn)
      equipType = StaticData.EquipType.Armor;
    if (this._offHand.isOn)
      equipType = StaticData.EquipType.OffHand;
    // A selection of another type is dropped, so the first matching item can become selected
    // below.
    if (this._selEquip != null && this._selEquip.Type != equipType)
      this._selEquip = null;
    List<EquipModel> list = DataStorage.Equip.Values.ToList();
    // Sorts by MinUnitLevel from highest to lowest, because the comparer subtracts x from y.
    list.Sort((x, y) => y.MinUnitLevel - x.MinUnitLevel);
    this._sampleItem.SetActive(true);
    int idx = 0;
    foreach (EquipModel equip in list)
    {
      // An item is listed when its RestrictionValue is at most the smithy level, and when it has
      // no adventure or the user's record for that adventure has Stars + 1 at least
      // AdventureStars. It must also match each active type filter; main-hand and off-hand items
      // must also match the hero's weapon type. While the flask filter is on, nothing is listed.
      if (equip.RestrictionValue <= buildingLevelOfType && (equip.AdventureId == 0 || DataStorage.UserAdventures.Adventures.FirstOrDefault(x =>
      {
        if (x.Adventure == equip.AdventureId)
          return (int) x.Stars + 1 >= (int) equip.AdventureStars;
        return false;
      }) != null) && (!this._armor.isOn || equip.Type == StaticData.EquipType.Armor) && ((!this._mainHand.isOn || equip.Type == StaticData.EquipType.MainHand && this._curCap.Model.MainHandType == equip.WeaponType) && ((!this._offHand.isOn || equip.Type == StaticData.EquipType.OffHand && this._curCap.Model.OffHandType == equip.WeaponType) && !this._flask.isOn)))
      {
        SmithyItem smithyItem;
        if (idx >= _items.Count)
        {
          smithyItem = Helper.Clone<SmithyItem>(_sampleItem, null);
          smithyItem.OnInfo += OnInfo;
          this._items.Add(smithyItem);
        }
        else
          smithyItem = _items[idx];
        this._lastItem = smithyItem.gameObject;
        smithyItem.Setup(equip);
        smithyItem.gameObject.SetActive(true);
        // With no selection, the first listed item (the highest level) is selected. After that
        // _selEquip is set, so later items are not.
        if (this._selEquip == null)
          this.OnInfo(smithyItem);
        smithyItem.GetComponent<Toggle>().isOn = smithyItem == this._selEquip;
        ++idx;
      }
    }
    // Pads the grid with empty cells to at least 9 and to a multiple of 3. With 10 items, 10 % 3 =
    // 1, so total becomes 12 and 2 empty cells follow. With 4 items, total is 9.
    int total = Math.Max(9, idx);
    if (total % 3 > 0)
      total += 3 - total % 3;
    for (int index = idx; index < total; ++index)
    {
      SmithyItem smithyItem;
      if (idx >= _items.Count)
      {
        smithyItem = Helper.Clone<SmithyItem>(_sampleItem, null);
        smithyItem.OnInfo += OnInfo;
        this._items.Add(smithyItem);
      }
      else
        smithyItem = _items[idx];
      this._lastItem = smithyItem.gameObject;
      // An empty cell is set up with the filter type only, and it is never left selected.
      smithyItem.Setup(equipType);
      smithyItem.gameObject.SetActive(true);
      smithyItem.GetComponent<Toggle>().isOn = false;
      ++idx;
    }
    this._sampleItem.SetActive(false);
    // Cells left over from an earlier, longer list are hidden.
    for (int index = idx; index < this._items.Count; ++index)
      this._items[index].gameObject.SetActive(false);
    // The equipment and flask grids are exclusive, following the flask toggle.
    this._equips.gameObject.SetActive(!this._flask.isOn);
    this._flasks.gameObject.SetActive(this._flask.isOn);
  }

  private void OnInfo(SmithyItem smithyItem)
  {
    // Selecting the same item again does nothing, which ends the mutual calls with OnInfoEquip.
    if (smithyItem == this._selEquip)
      return;
    if (this._selEquip != null && smithyItem == null)
      _selEquip.IsOn = false;
    this._selEquip = smithyItem;
    if (this._selEquip == null)
      return;
    // Clears any equipped-item selection, so only the shop item stays highlighted.
    this.OnInfoEquip(null);
    this.ShowParams(this._selEquip.Equip, this._selEquip.Equip.ChargeAmount, false);
  }

  private void OnInfoEquip(EquipItem equipItem)
  {
    // OnInfo(null) and OnInfoEquip(null) each return early after clearing, so the two methods
    // never call each other more than once.
    if (equipItem == this._selUserEquip)
      return;
    if (this._selUserEquip != null && equipItem != this._selUserEquip)
      this._selUserEquip.IsOn = false;
    this._selUserEquip = equipItem;
    if (this._selUserEquip == null)
      return;
    // An empty slot cannot be selected, and clicking one only clears the previous selection.
    if (this._selUserEquip.Equip != null)
    {
      this._selUserEquip.IsOn = true;
      this.OnInfo(null);
      // equipped = true hides both buy buttons, and the shown charges are the owned item's
      // remaining ones.
      this.ShowParams(this._selUserEquip.Model, this._selUserEquip.Equip.Charges, true);
    }
    else
      this._selUserEquip = null;
  }

  private void ShowParams(EquipModel equip, int charges, bool equipped)
  {
    if (equip != null)
    {
      this._equipName.text = StaticData.Language.Get(equip.Title);
      this._equipLevel.text = StaticData.Language.Get("require_hero_level") + equip.MinUnitLevel;
      // The level requirement is shown only when the hero's level is below it.
      this._equipLevel.gameObject.SetActive((equip.MinUnitLevel > this._curCap.Model.Level));
      this._equipDuration.gameObject.SetActive((charges > 0));
      // For example, 3 charges left of 10 fills the format with "3/10". The line is hidden when
      // charges is 0.
      this._equipDuration.text = string.Format(StaticData.Language.Get("params_equip_charges"), charges + "/" + equip.ChargeAmount);
      this._ability.gameObject.SetActive((equip.AbilityId > 0));
      if (equip.AbilityId > 0)
      {
        this._abilModel = DataStorage.Abilities[equip.AbilityId];
        this._ability.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + this._abilModel.Icon);
      }
      // Off-hand items are compared with the hero's default off-hand weapon; all other types are
      // compared with the default main-hand weapon.
      if (equip.Type == StaticData.EquipType.MainHand)
        this._params.SetupEquip(equip, DataStorage.Weapons[this._curCap.Model.DefaultMainHand]);
      else if (equip.Type == StaticData.EquipType.OffHand)
        this._params.SetupEquip(equip, DataStorage.Weapons[this._curCap.Model.DefaultOffHand]);
      else
        this._params.SetupEquip(equip, DataStorage.Weapons[this._curCap.Model.DefaultMainHand]);
    }
    else
    {
      this._equipName.text = string.Empty;
      this._equipLevel.text = string.Empty;
      this._equipDuration.text = string.Empty;
      this._ability.gameObject.SetActive(false);
      this._params.SetupEquip(null, null);
    }
    // Nothing can be bought when no item is shown or the item is already owned and equipped.
    if (equipped || equip == null)
    {
      this.GetButton("btn_buy_real").Obj.gameObject.SetActive(false);
      this.GetButton("btn_buy_gold").Obj.gameObject.SetActive(false);
    }
    else if (equip.WoodCost > 0 || equip.StoneCost > 0 || equip.GoldCost > 0)
    {
      this.GetButton("btn_buy_real").Obj.gameObject.SetActive(false);
      this.GetButton("btn_buy_gold").Obj.gameObject.SetActive(true);
      if (equip.WoodCost > 0)
      {
        this._resPriceVal.text = equip.WoodCost.ToString();
        this._priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood");
      }
      else if (equip.StoneCost > 0)
      {
        this._resPriceVal.text = equip.StoneCost.ToString();
        this._priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone");
      }
      else
      {
        this._resPriceVal.text = equip.GoldCost.ToString();
        this._priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
      }
    }
    else
    {
      this.GetButton("btn_buy_real").Obj.gameObject.SetActive(true);
      this.GetButton("btn_buy_gold").Obj.gameObject.SetActive(false);
      this._realPriceVal.text = equip.RealCost.ToString();
    }
  }

  private void OnChangeCurrentCap()
  {
    // Ignores pager positions that have no hero card.
    if (this._mainPager.Current < 0 || this._mainPager.Current >= this._captains.Count)
      return;
    this.SelectCap(this._captains[this._mainPager.Current]);
  }
}
