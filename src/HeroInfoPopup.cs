/*
 * Shows a hero's portrait, title, damage and experience, plus three equipment slots. Show fills
 * the texts and slider from the battle unit and its saved user unit, then UpdateEquip refreshes
 * the slots. ShowInventory remembers which slot was clicked and opens the inventory beside it. The
 * inventory's OnEquip event then runs CmdUnitEquip for that slot, hides the inventory and
 * refreshes the slots again.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;

class HeroInfoPopup : MonoBehaviour
{
    private Text _name;
    private Text _expa;
    private Text _damage;
    private Text _level;
    private Image _icon;

    private InventoryPopup _inventory;
    private EquipItem _mainHand;
    private EquipItem _offHand;
    private EquipItem _armor;

    private Slider _expaVal;

    private Vector3 _offsetInventory;

    private UnitController _unitController;
    private UserData.UserUnit _userUnit;
    private int _selEqupIdx;

    private void Awake()
    {
        // Guard so the lookups and the OnEquip subscription happen only once.
        if (_name != null) return;

        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _expa = Helper.GetChild<Text>(gameObject, "txt_expa");
        _damage = Helper.GetChild<Text>(gameObject, "txt_damage");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _icon = Helper.GetChild<Image>(gameObject, "big_pic");

        _inventory = Helper.GetChild<InventoryPopup>(gameObject, "inventory");
        _inventory.OnEquip += OnEquip;
        _mainHand = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item0");
        _offHand = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item1");
        _armor = Helper.GetChild<EquipItem>(gameObject, "btn_eq_item2");

        _expaVal = Helper.GetChild<Slider>(gameObject, "expa");
        // The offset from the first slot to the inventory is measured once and reused to place the
        // inventory next to whichever slot is clicked.
        _offsetInventory = _inventory.transform.position - _mainHand.transform.position;
    }

    public void Show(UnitController unit, UserData.UserUnit userUnit, int expa)
    {
        _unitController = unit;
        _userUnit = userUnit;
        var model = _unitController.Model;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub + "_info");
        // Resizes the image to the sprite's own size, since "_info" portraits may differ from the
        // default.
        _icon.SetNativeSize();
        _name.text = StaticData.Language.Get(model.Title);
        _damage.text = string.Format(StaticData.Language.Get("unit_gain_dmg"), _unitController.DoesDamage);
        _expa.text = string.Format(StaticData.Language.Get("unit_gain_exp"), expa);
        _inventory.gameObject.SetActive(false);
        _level.text = string.Format(StaticData.Language.Get("unit_level"), model.Level);
        _expaVal.maxValue = model.ExpLevel;
        // The slider uses the model's level cap but the saved unit's experience.
        _expaVal.value = _userUnit.Exp;

        UpdateEquip();
    }

    private void UpdateEquip()
    {
        var model = _unitController.Model;

        // The off-hand button is disabled when the model has no off-hand weapon type.
        Helper.GetChild<Button>(gameObject, "btn_eq_item1").interactable = (model.OffHandType != WeaponType.None);
        // Each slot is given the inventory entry whose ID matches the one stored on the user unit.
        _mainHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.MainHand), EquipType.MainHand);
        _offHand.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.OffHand), EquipType.OffHand);
        _armor.Setup(_userUnit, null, DataStorage.UserInventory.Inventory.Find(x => x.ID == _userUnit.Cloth), EquipType.Armor);
    }

    public void ShowInventory(Button btn, UserData.UserUnit userUnit)
    {
        // The slot index is Helper.Parse's value for the button name plus one. 1 means main hand,
        // 2 means off hand and anything else means armor, and the same index goes to CmdUnitEquip.
        _selEqupIdx = Helper.Parse(btn.name) + 1;

        _inventory.gameObject.SetActive(true);
        _inventory.transform.position = btn.transform.position + _offsetInventory;
        if (_selEqupIdx == 1)
        {
            _inventory.Setup(userUnit, EquipType.MainHand);
        }
        else if (_selEqupIdx == 2)
        {
            _inventory.Setup(userUnit, EquipType.OffHand);
        }
        else
        {
            _inventory.Setup(userUnit, EquipType.Armor);
        }
    }

    public void HideInventory()
    {
        _inventory.gameObject.SetActive(false);
    }

    private void OnEquip(UserData.UserEquip userEquip)
    {
        // Hides the inventory, applies the equip command, then redraws the slots from the updated
        // user unit.
        _inventory.gameObject.SetActive(false);

        var cmd = new CmdUnitEquip(_userUnit, userEquip, _selEqupIdx);

        cmd.DoIt();

        UpdateEquip();
    }
}
