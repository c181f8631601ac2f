/*
 * Shows one unit's details, either an owned unit (tag "user", the parameter is the owned unit's
 * ID) or a catalogue model looked up by ID. OnShow fills portrait, name, stats, level, active
 * ability buttons, base-class passive icons and, for an owned hero, the equipment slots and icons
 * for abilities those items carry. OnInfo and OnUnitTypeClick switch the info area between the
 * stats block and an ability or unit type description, sharing _curInfoItem and the slot
 * highlights. Equipping runs through the inventory popup and then re-runs OnShow; firing a unit
 * changes local data only in the server callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine.UI;

class UnitInfoWindow : WindowWithPassiveAbilities
{
    /// <summary>
    /// Set only for an owned unit; null means catalogue view, which hides equipment, level info and
    /// equipment ability icons.
    /// </summary>
    private UserData.UserUnit _userUnit;
    private UnitModel _unit;

    private Text _name;
    private Text _desc;
    private VarParams _unitParams;

    private InventoryPopup _inventory;

    private Image _bigPic;
    /// <summary>
    /// Popup offset from the clicked slot, scaled from a 2560x1600 layout: on a 1280x800 screen it
    /// is (40, 16.5).
    /// </summary>
    private Vector3 _offsetInventory;

    private EquipItem _mainHand;
    private EquipItem _offHand;
    private EquipItem _armor;
    /// <summary>
    /// Slot picked for equipping: 1 main hand, 2 off hand, any other value armor; passed on to
    /// CmdUnitEquip.
    /// </summary>
    private int _selEqupIdx;

    private GameObject _abilInfo;
    private VarParams _abilParams;
    private Text _abilName;
    private Text _abilDesc;

    private Text _level;
    private Slider _expa;
    private Text _expaVal;

    private Button _unitType;
    private GameObject _unitTypeSlot;

    private Button _delButton;

    private GameObject _popupEquipAbil;
    private Text _equipAbilName;
    private Text _equipAbilDesc;
    private VarParams _equipAbilParams;
    private GameObject _equipAbilSample;
    /// <summary>
    /// Pool of equipment ability icons cloned from _equipAbilSample, grown on demand and reused by
    /// index.
    /// </summary>
    private List<AbilityItem> _equipAbilItems = new List<AbilityItem>();

    public GameObject Equip;
    public GameObject Abilities;
    public GameObject LevelInfo;

    public UnitInfoWindow()
    {
        IsOver = false;
    }

    
    protected override void OnStart()
    {
        base.OnStart();

        _name = GetChild<Text>("txt_unit_name");
        _desc = GetChild<Text>("txt_desc");
        _level = GetChild<Text>("txt_level");
        _expa = GetChild<Slider>("expa");
        _expaVal = GetChild<Text>("txt_expa_val");
        _unitParams = GetChild<VarParams>("params");

        _inventory = GetChild<InventoryPopup>("inventory");
        _inventory.OnEquip += OnEquip;

        _offsetInventory = new Vector3(80 * Screen.width / 2560f, 33 * Screen.height / 1600f, 0);

        _mainHand = GetChild<EquipItem>("btn_eq_item0");
        _offHand = GetChild<EquipItem>("btn_eq_item1");
        _armor = GetChild<EquipItem>("btn_eq_item2");

        _abilName = GetChild<Text>("txt_abil_name");
        _abilDesc = GetChild<Text>("txt_abil_desc");
        _abilParams = GetChild<VarParams>("ability_params");
        // The ability detail panel is the parent of its params block and starts hidden.
        _abilInfo = _abilParams.transform.parent.gameObject;
        _abilInfo.SetActive(false);

        _unitType = GetChild<Button>("btn_ability_crew");
        _unitTypeSlot = Helper.GetChild<Image>(_unitType.gameObject, "slot").gameObject;

        _delButton = GetChild<Button>("btn_delete");
        _bigPic = GetChild<Image>("big_pic");

        // Ability buttons 0 to 2 are fixed in the layout; OnShow fills each by an active ability's
        // BattleSlot, and their clicks go to OnInfo.
        for (int i = 0; i < 3; i++)
        {
            AbilityItem ability = GetChild<AbilityItem>("btn_ability" + i);
            ability.OnInfo += OnInfo;
        }

        _popupEquipAbil = GetChild<Image>("popup_equip").gameObject;
        _equipAbilName = Helper.GetChild<Text>(_popupEquipAbil, "txt_abil_name");
        _equipAbilDesc = Helper.GetChild<Text>(_popupEquipAbil, "txt_abil_desc");
        _equipAbilParams = Helper.GetChild<VarParams>(_popupEquipAbil, "ability_params");
        _equipAbilSample = GetChild<AbilityItem>("btn_ability").gameObject;
        // Template only; AddEquipAbilItem enables it briefly to clone it.
        _equipAbilSample.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        // Reset so the first ability click after showing opens its detail instead of closing it.
        _curInfoItem = null;

        _unitParams.gameObject.SetActive(true);
        _abilInfo.gameObject.SetActive(false);
        _popupEquipAbil.SetActive(false);
        // Cleared here and refilled below only for an owned unit, so catalogue units show no
        // experience text.
        _expaVal.text = string.Empty;

        if (_showTag == "user")
        {
            _userUnit = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == _showParam);
            if (_userUnit != null)
            {
                _unit = DataStorage.Units[_userUnit.Unit];

                if (_unit.UnitType == UnitType.Hero)
                {
                    // The off-hand slot is clickable only if the hero's off-hand type is neither
                    // Null nor Arrow.
                    GetButton("btn_eq_item1").Obj.interactable = _unit.OffHandType != WeaponType.Null && 
                        _unit.OffHandType != WeaponType.Arrow;

                    // Each slot gets the inventory item whose ID matches the hero's equipped ID
                    // for that slot.
                    _mainHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.MainHand), EquipType.MainHand);
                    _offHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.OffHand), EquipType.OffHand);
                    _armor.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.Cloth), EquipType.Armor);
                }
            }
        }
        else
        {
            _userUnit = null;
            _unit = DataStorage.Units.Values.FirstOrDefault(x => x.ID == _showParam);
        }

        // Nothing else is filled when no unit model is set.
        if (_unit == null)
        {
            return;
        }

        _bigPic.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Prefub + "_info");
        _bigPic.SetNativeSize();

        _name.text = Language.Get(_unit.Title);
        _desc.text = Language.Get(_unit.Description);
        _unitParams.Setup(_unit, _userUnit);

        // This reads the EquipItem slots, which were refreshed above only for owned heroes, so
        // ShowEquipAbilities shows icons only for them.
        ShowEquipAbilities(true);

        _inventory.gameObject.SetActive(false);
        ShowPassiveAbilities(_unit);

        // Equipment slots only for owned heroes, active ability buttons for any hero, and the unit
        // type shield only for non-heroes.
        Equip.SetActive(_userUnit != null && _unit.UnitType == UnitType.Hero);
        Abilities.SetActive(_unit.UnitType == UnitType.Hero);
        _unitType.gameObject.SetActive(_unit.UnitType != UnitType.Hero);


        // Firing is offered only for owned non-hero units.
        _delButton.gameObject.SetActive(_unit.UnitType != UnitType.Hero && _showTag == "user");

        LevelInfo.SetActive(_userUnit != null);
        if(_userUnit != null)
        {
            _level.text = string.Format(Language.Get("unit_level"), _unit.Level);
            // The bar's maximum is the level's ExpLevel; Exp 30 with ExpLevel 120 shows the text
            // 30/120.
            _expa.maxValue = _unit.ExpLevel;
            _expa.value = _userUnit.Exp;
            _expaVal.text = _userUnit.Exp + "/" + _unit.ExpLevel;
        }

        if (_unit.UnitType == UnitType.Hero)
        {
            // Each active ability goes to the button named by its BattleSlot; passive ones were
            // placed by ShowPassiveAbilities.
            List<UnitAblititiesModel> abilities = DataStorage.UnitAbilities.UnitAbilities.FindAll(x => x.Unit == _unit.ID);

            foreach (UnitAblititiesModel unitAbilitie in abilities)
            {
                AbilityModel item = DataStorage.Abilities[unitAbilitie.Ability];
                if (item.AbilityType == AbilityType.Active)
                {
                    AbilityItem ability = GetChild<AbilityItem>("btn_ability" + item.BattleSlot);
                    ability.Setup(item);
                }
            }
        }
        else
        {
            // The shield sprite path is built from the unit type name followed by "1".
            _unitType.image.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + _unit.UnitType + "1");
        }
        // Clears every highlight so no ability looks selected when the screen opens.
        HideAllSlots();
    }

    void AddEquipAbilItem()
    {
        // The template is enabled only for the clone and disabled again; each clone sends its
        // clicks to OnEquipAbilInfo and joins the pool.
        _equipAbilSample.SetActive(true);
        AbilityItem equipAbil = Helper.Clone<AbilityItem>(_equipAbilSample);
        equipAbil.OnInfo += OnEquipAbilInfo;
        _equipAbilSample.SetActive(false);
        _equipAbilItems.Add(equipAbil);
    }

    void OnEquipAbilInfo(AbilityItem abilityItem)
    {
        // The popup shows the item ability's params for the current unit, with its localized title
        // and description.
        _popupEquipAbil.SetActive(true);
        _equipAbilParams.SetupAbility(abilityItem.Model, _unit);
        _equipAbilName.text = Language.Get(abilityItem.Model.Title);
        _equipAbilDesc.text = Language.Get(abilityItem.Model.Description);
    }
    
    /// <summary>
    /// Shows one icon per equipped item whose model has an ability, in main hand, off hand, armor
    /// order, for an owned hero. Passing false, or any other unit, hides every pooled icon.
    /// </summary>
    void ShowEquipAbilities(bool val)
    {
        int counter = 0;
        if (val && _userUnit != null && _unit.UnitType == UnitType.Hero)
        {
            // counter is the next pool index; a new icon is cloned only when every existing one is
            // already taken.
            if (_mainHand.Equip != null && _mainHand.Model.AbilityId > 0)
            {
                if (counter >= _equipAbilItems.Count)
                {
                    AddEquipAbilItem();
                }
                _equipAbilItems[counter].gameObject.SetActive(true);
                _equipAbilItems[counter++].Setup(DataStorage.Abilities[_mainHand.Model.AbilityId]);
            }
            if (_offHand.Equip != null && _offHand.Model.AbilityId > 0)
            {
                if (counter >= _equipAbilItems.Count)
                {
                    AddEquipAbilItem();
                }
                _equipAbilItems[counter].gameObject.SetActive(true);
                _equipAbilItems[counter++].Setup(DataStorage.Abilities[_offHand.Model.AbilityId]);
            }
            if (_armor.Equip != null && _armor.Model.AbilityId > 0)
            {
                if (counter >= _equipAbilItems.Count)
                {
                    AddEquipAbilItem();
                }
                _equipAbilItems[counter].gameObject.SetActive(true);
                _equipAbilItems[counter++].Setup(DataStorage.Abilities[_armor.Model.AbilityId]);
            }
        }
        // Icons past the last filled one are hidden: main hand and armor with abilities fill icons
        // 0 and 1 and hide the rest.
        for(;counter < _equipAbilItems.Count; counter++)
        {
            _equipAbilItems[counter].gameObject.SetActive(false);
        }
    }

    private void HideAllSlots()
    {
        // The null check skips any of the three fixed buttons that cannot be found.
        for (int i = 0; i < 3; i++)
        {
            AbilityItem ability = GetChild<AbilityItem>("btn_ability" + i);
            if (ability != null)
            {
                ability.SetSlotVisible(false);
            }
        }
        // Passive icons come from the base class pool and are cleared as well.
        foreach (AbilityItem ability in _passiveAbilities)
        {
            ability.SetSlotVisible(false);
        }
        _unitTypeSlot.SetActive(false);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_back")
        {
            _manager.MoveScreenBack();
        }
        else if (btn.name == "btn_ability_crew")
        {
            OnUnitTypeClick();
        }
        else if (btn.name.StartsWith("btn_eq_item"))
        {
            // The slot index is one more than Helper.Parse's result for the button name; the popup
            // opens next to that button and lists items for the matching equip type.
            _selEqupIdx = Helper.Parse(btn.name) + 1;
            _inventory.gameObject.SetActive(true);
            _inventory.transform.position = btn.transform.position + _offsetInventory;
            if(_selEqupIdx == 1)
            {
                _inventory.Setup(_userUnit, EquipType.MainHand);
            }
            else if (_selEqupIdx == 2)
            {
                _inventory.Setup(_userUnit, EquipType.OffHand);
            }
            else
            {
                _inventory.Setup(_userUnit, EquipType.Armor);
            }
        }
        else if (btn.name == "btn_hide_inventory")
        {
            _inventory.gameObject.SetActive(false);
            _popupEquipAbil.SetActive(false);
        }
        else if(btn.name == "btn_delete")
        {
            // Resources, the unit list and the unit's crew entries change only when the server
            // answer arrives, and only then does the screen go back.
            Helper.DoComplexRequest("inn/fire/" + _userUnit.ID, answer =>
            {
                DataStorage.UserRes.Update(answer["UserRes"]);
                DataStorage.UserUnits.Units.Remove(_userUnit);
                // Crew entries are removed only where both the ID and the Unit crew type match.
                DataStorage.UserCrew.Crew.RemoveAll(x => x.CrewID == _userUnit.ID && x.Type == CrewType.Unit);

                _manager.MoveScreenBack();
            });
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    private void OnEquip(UserData.UserEquip userEquip)
    {
        _inventory.gameObject.SetActive(false);

        // The command uses the slot picked in OnBtnClick; OnShow then re-reads the slots and
        // rebuilds every panel.
        new CmdUnitEquip(_userUnit, userEquip, _selEqupIdx).DoIt();
        
        OnShow();
    }

    public void OnUnitTypeClick()
    {
        // The unit type slot highlight is the toggle state: off opens the unit type description,
        // on returns to the stats view.
        bool unitTypeVal = !_unitTypeSlot.activeSelf;
        _unitParams.gameObject.SetActive(!unitTypeVal);
        _desc.enabled = !unitTypeVal;
        ShowEquipAbilities(!unitTypeVal);

        _abilInfo.gameObject.SetActive(unitTypeVal);
        // Cleared in both directions, since a unit type description has only title and text and no
        // ability params.
        _abilParams.Hide();
        
        HideAllSlots();
        if (unitTypeVal)
        {
            _unitTypeSlot.SetActive(true);
            _abilName.text = Language.Get("Title_" + _unit.UnitType);
            _abilDesc.text = Language.Get("Desc_" + _unit.UnitType);
        }
        // Cleared so the next ability click opens its detail rather than closing it.
        _curInfoItem = null;
    }

    /// <summary>
    /// Ability whose detail is open, or null; clicking that same item again closes the detail.
    /// </summary>
    private AbilityItem _curInfoItem;
    protected override void OnInfo(AbilityItem item)
    {
        AbilityModel ability = item.Model;
        // Clicking the open item again restores stats, description and equipment icons; clicking
        // any other item shows its detail and highlights its slot.
        _unitParams.gameObject.SetActive(_curInfoItem == item);
        ShowEquipAbilities(_curInfoItem == item);
        _desc.enabled = _curInfoItem == item;
        _abilInfo.gameObject.SetActive(_curInfoItem != item);
        _abilParams.SetupAbility(ability, _unit);
        HideAllSlots();
        if (_curInfoItem != item)
        {
            item.SetSlotVisible(true);
            _curInfoItem = item;
            // A null model marks the crit icon from SetupCrit; its detail shows the unit's crit
            // chance and factor instead.
            if(ability != null)
            {
                _abilName.text = Language.Get(ability.Title);
                _abilDesc.text = Language.Get(ability.Description);
            }
            else
            {
                _abilName.text = Language.Get("crit_chance");
                _abilDesc.text = Language.Get("Desc_crit_chance");
                _abilParams.SetupCrit(_unit.CritChance, _unit.CritFactor);
            }
        }
        else
        {
            _curInfoItem = null;
        }
    }
}
