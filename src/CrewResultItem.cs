/*
 * Draws a unit row with a portrait, level, experience slider and marker icons. It is filled by one
 * of four Setup overloads: from a saved user unit, a bare unit model, a battle unit with its share
 * of team damage, or a JSON player entry. Awake caches the children once. Arrow, death sign,
 * weapon sign and added-experience text are null-checked in the user-unit and model overloads
 * because a prefab may lack them. SetupEquip reads _unit, so it only works after the user-unit
 * overload.
 */
using UnityEngine;
using UnityEngine.UI;
using StaticData;

class CrewResultItem : MonoBehaviour
{
    public Material Grayscale;

    private Image _icon;
    private Text _level;
    private Image _lvlBkg;
    private Slider _expa;
    private Text _addExpa;
    private Image _arrow;
    private Text _name;
    private Image _signWeapon;
    private Image _signDeath;

    /// <summary>
    /// Set by the user-unit overload and cleared to null by the model-only overload.
    /// </summary>
    private UserData.UserUnit _unit;

    private UnitModel _model;
    private int _userId;

    private void Awake()
    {
        // Returns early when the children are already cached.
        if (_icon != null) return;

        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _arrow = Helper.GetChild<Image>(gameObject, "arrow");
        _signWeapon = Helper.GetChild<Image>(gameObject, "sign_weapon");
        _signDeath = Helper.GetChild<Image>(gameObject, "sign_death");
        _expa = Helper.GetChild<Slider>(gameObject, "expa");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _lvlBkg = Helper.GetChild<Image>(gameObject, "shadow");
        _addExpa = Helper.GetChild<Text>(gameObject, "txt_exp");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
    }

    public void Setup(UserData.UserUnit unit, int expa, string capSuffix)
    {
        _unit = unit;
        _model = DataStorage.Units[_unit.Unit];

        if (_addExpa != null)
            _addExpa.text = "+" + expa;

        // Only heroes get capSuffix appended; for example, Prefub "knight" with suffix "_cap"
        // loads "GUI/UnitsPortraits/knight_cap".
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub + (_model.UnitType == UnitType.Hero ? capSuffix : string.Empty));

        // Dead units (Cadaver) are drawn with the grayscale material; the living have it cleared.
        _icon.material = _unit.Cadaver ? Grayscale : null;

        if (_signDeath != null)
            _signDeath.enabled = _unit.Cadaver;

        if (_signWeapon != null)
            _signWeapon.enabled = false;

        _lvlBkg.gameObject.SetActive(true);
        _level.text = _model.Level.ToString();

        _expa.gameObject.SetActive(true);
        _expa.maxValue = _model.ExpLevel;
        _expa.value = _unit.Exp;

        // The arrow appears when stored experience is below the gained amount; for example, Exp 40
        // and expa 60 show it.
        if (_arrow != null)
            _arrow.enabled = _unit.Exp < expa;

    }

    public void Setup(UnitModel unit, int expa, string capSuffix)
    {
        _unit = null;
        _model = unit;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub + (_model.UnitType == UnitType.Hero ? capSuffix : string.Empty));

        _icon.material = null;

        if (_signDeath != null)
            _signDeath.enabled = false;

        if (_signWeapon != null)
            _signWeapon.enabled = false;

        _lvlBkg.gameObject.SetActive(false);
        _expa.gameObject.SetActive(false);
    }

    public void SetupEquip(bool haveMainHand, bool haveOffHand, bool haveArmor)
    {
        if (_signWeapon == null)
            return;

        // The weapon sign lights when any slot is empty (id 0) while an item of that kind is
        // available; for example, MainHand 0 with haveMainHand true shows it.
        _signWeapon.enabled = (_unit.MainHand == 0 && haveMainHand) ||
            (_unit.OffHand == 0 && haveOffHand) ||
            (_unit.Cloth == 0 && haveArmor);
    }

    /// <summary>
    /// The slider shows this unit's damage against the team total; for example, 30 of 120 fills a
    /// quarter. Heroes use the "_result" portrait.
    /// </summary>
    public void Setup(UnitController unit, int teamDamage)
    {
        var model = unit.Model;
        _addExpa.text = unit.DoesDamage.ToString();
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub + ((model.UnitType == UnitType.Hero) ? "_result" : string.Empty));
        _icon.material = unit.IsServerDead ? Grayscale : null;
        _level.text = string.Format(StaticData.Language.Get("unit_level"), model.Level);
        _expa.maxValue = teamDamage;
        _expa.value = unit.DoesDamage;
    }

    public UserData.UserUnit Unit { get { return _unit; } }
    public int UserId
    {
        get { return _userId; }
    }

    public void Setup(utils.JSONNode data)
    {
        // A missing Captain key falls back to unit key 0 for the portrait and level.
        _userId = data.GetInt("ID", 0);

        var unitInfo = DataStorage.Units[data.GetInt("Captain", 0)];
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + unitInfo.Prefub);

        _level.text = string.Format(StaticData.Language.Get("unit_level"), unitInfo.Level);
        _name.text = data.GetKey("Name", string.Empty);
    }
}
