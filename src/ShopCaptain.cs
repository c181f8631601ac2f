/*
 * Card that shows one of the user's units with its name, level, portrait and an experience bar.
 * Awake binds the child widgets. Setup needs those widgets bound; it looks the unit's model up in
 * DataStorage.Units and fills them. Unit and Model return what Setup was given and what it found.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class ShopCaptain : MonoBehaviour
{
    private Image _icon;
    private Text _name;
    private Slider _expa;
    private Text _level;
    private Text _expaVal;
    private UserUnit _unit;
    private UnitModel _model;

    private void Awake()
    {
        // Once the widgets are bound, later calls return early.
        if (_icon != null)
        {
            return;
        }

        _icon = gameObject.GetChild<Image>("hero_icon");
        _name = gameObject.GetChild<Text>("txt_name");
        _level = gameObject.GetChild<Text>("txt_level");
        _expaVal = gameObject.GetChild<Text>("txt_expa");
        _expa = gameObject.GetChild<Slider>("expa");
    }

    public void Setup(UserUnit unit)
    {
        _unit = unit;
        _model = DataStorage.Units[_unit.Unit];

        _name.text = Language.Get(_model.Title);
        _level.text = _model.Level.ToString();
        _expaVal.text = _unit.Exp + "/" + _model.ExpLevel;
        // The bar's maximum is the model's ExpLevel, so 40 exp against an ExpLevel of 100 fills it
        // to 40 of 100, matching the text 40/100.
        _expa.maxValue = _model.ExpLevel;
        _expa.value = _unit.Exp;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub + "_info");
    }

    public UserUnit Unit
    {
        get
        {
            return _unit;
        }
    }

    public UnitModel Model
    {
        get
        {
            return _model;
        }
    }
}
