/*
 * Draws one small slot that can show a user unit, a static unit model, an adventure enemy, a user
 * ship or a user support. Awake finds optional child images by name, and each Setup checks the
 * parts it uses that may be missing, so one script serves several prefab layouts. The unit-related
 * overloads end in Setup(UnitModel, int, string), which sets the portrait, level, boss mark and
 * experience bar. HideIcon and SetLocked empty the slot, and OnClick passes the item to whoever
 * listens on OnChangeState.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;

internal class CrewItem : MonoBehaviour
{
    private UserData.UserUnit _unit;
    private StaticData.UnitModel _model;
    private UserData.UserSupport _support;
    // univers
    private Image _icon;
    private Image _shadow;
    private Text _level;
    private Image _cadaver;
    private Image _locked;

    // units only
    private Image _boss;
    private Slider _expa;
    
    // support only
    private Image _open;
    private Text _count;

    // ships
    private Image _fon;
    private Image _island;

    // stage picker
    private Image _boss0;
    private Image _boss1;
    private Image _boss2;

    /// <summary>
    /// Material swapped onto images to grey out a dead unit or a busy ship.
    /// </summary>
    public Material Grayscale;

    public Action<CrewItem> OnChangeState;
    public StaticData.CrewType CrewType;

    private void Awake()
    {
        if (_icon != null)
            return;

        _icon = Helper.GetChild<Image>(gameObject ,"icon");
        // When no child named icon exists, the slot's own Image is used as the icon.
        if (_icon == null)
            _icon = GetComponent<Image>();
        _shadow = Helper.GetChild<Image>(gameObject ,"shadow");
        _level = Helper.GetChild<Text>(gameObject ,"txt_level");
        _cadaver = Helper.GetChild<Image>(gameObject ,"cadaver");
        _locked = Helper.GetChild<Image>(gameObject ,"locked");
        _boss = Helper.GetChild<Image>(gameObject, "boss");
        _expa = Helper.GetChild<Slider>(gameObject, "expa");
        _open = Helper.GetChild<Image>(gameObject, "state_open");
        _boss0 = Helper.GetChild<Image>(gameObject, "boss_bronze");
        _boss1 = Helper.GetChild<Image>(gameObject, "boss_silver");
        _boss2 = Helper.GetChild<Image>(gameObject, "boss_gold");
        _fon = Helper.GetChild<Image>(gameObject, "fon");
        _island = Helper.GetChild<Image>(gameObject, "island");
        _count = Helper.GetChild<Text>(gameObject, "txt_count");
    }

    public void Setup(UserData.UserCrew crew)
    {
        // Resolves a crew entry by its type; a unit ID that is not found reaches Setup(UserUnit)
        // as null and hides the icon.
        if (crew.Type == StaticData.CrewType.Unit)
        {
            var unit = DataStorage.UserUnits.Units.FirstOrDefault(x => x.ID == crew.CrewID);
            Setup(unit);
        }
        else if (crew.Type == StaticData.CrewType.Support)
        {
            var supp = DataStorage.UserSupports.Support.FirstOrDefault(x => x.ID == crew.CrewID);
            Setup(supp);
        }
    }

    // adv crews
    public void Setup(StaticData.AdventureCrewModel crew, StaticData.AdvStars stars)
    {
        if (crew.Type == StaticData.CrewType.Unit)
        {
            var unit = DataStorage.Units[crew.CrewID];
            Setup(unit, 0);
            // The three medal images are treated as present together; only _boss0 is checked.
            if (_boss0 != null)
            {
                _boss0.enabled = unit.UnitType == StaticData.UnitType.Hero && stars == StaticData.AdvStars.First;
                _boss1.enabled = unit.UnitType == StaticData.UnitType.Hero && stars == StaticData.AdvStars.Second;
                // Medals show only for Hero units: First star gives bronze, Second silver, and
                // Third or higher gold.
                _boss2.enabled = unit.UnitType == StaticData.UnitType.Hero && stars >= StaticData.AdvStars.Third;
            }
        }
    }

    // user units
    public void Setup(UserData.UserUnit unit)
    {
        _unit = unit;
        if (_unit != null)
        {
            var model = DataStorage.Units[_unit.Unit];
            Setup(model, unit.Exp);
            _icon.material = _unit.Cadaver ? Grayscale : null;
            if (_cadaver != null)
                _cadaver.gameObject.SetActive(_unit.Cadaver);
        }
        else
        {
            HideIcon();
        }
    }

    /// <summary>
    /// Common unit drawing path; the portrait path is the model's Prefub plus an optional suffix
    /// for variant art.
    /// </summary>
    public void Setup(StaticData.UnitModel model, int expa, string suffix = "")
    {
        _model = model;
        if (_level != null)
        {
            _level.text = _model.Level.ToString();
            _shadow.gameObject.SetActive(true);
        }
        _icon.enabled = true;
        // The level shadow is shown only when the level text exists.
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub + suffix);
        if (_locked != null)
            _locked.enabled = false;
        if (_boss != null)
            _boss.enabled = _model.UnitType == StaticData.UnitType.Hero;
        if (_expa != null)
        {
            _expa.gameObject.SetActive(true);
            _expa.maxValue = _model.ExpLevel;
            _expa.value = expa;
        }
        // In layouts with a count text, the expa value is shown as a count instead, e.g. 3 becomes
        // "x3".
        if (_count != null)
        {
            _count.text = "x" + expa;
        }
    }

    /// <summary>
    /// Needs a non-null unit, since the model is read through _unit after Setup; the sprite is then
    /// reloaded with the suffix.
    /// </summary>
    public void SetupCapitan(UserData.UserUnit unit, string suffix = "")
    {
        Setup(unit);
        var model = DataStorage.Units[_unit.Unit];
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub + suffix);
        if (_expa != null)
            _expa.gameObject.SetActive(!unit.Cadaver);

        if (_level != null)
            _shadow.gameObject.SetActive(!unit.Cadaver);
    }

    // user ships
    public void SetupShip(UserData.UserShip ship)
    {
        // A ship whose Timer is later than now is treated as busy: icon, island and background are
        // greyed and the dead mark is shown.
        _icon.enabled = true;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Ships/"+ ship.GetPrefub());

        if (_cadaver != null)
            _cadaver.gameObject.SetActive(ship.Timer > UnixTimeStamp.TimeStamp);

        _island.material = ship.Timer > UnixTimeStamp.TimeStamp ? Grayscale : null;
        _fon.material = ship.Timer > UnixTimeStamp.TimeStamp ? Grayscale : null;
        _icon.material = ship.Timer > UnixTimeStamp.TimeStamp ? Grayscale : null;

        // The level text is written without a null check here, so a ship layout needs it.
        _level.text = ship.Level.ToString();
        if (_expa != null)
        {
            _expa.maxValue = ship.GetExp().Exp;
            _expa.value = ship.Exp;
            // Experience and the level shadow show only when Timer is earlier than now; at exactly
            // now neither they nor the busy greying show.
            _expa.gameObject.SetActive(ship.Timer<UnixTimeStamp.TimeStamp);
        }
        if (_level != null)
            _shadow.gameObject.SetActive(ship.Timer < UnixTimeStamp.TimeStamp);
    }

    // user support
    public void Setup(UserData.UserSupport support)
    {
        // The level text shows fill against capacity, e.g. 3 of 10 as "3/10".
        _support = support;
        var model = DataStorage.Supports[_support.Support];
        if (_level != null)
        {
            _shadow.gameObject.SetActive(true);
            _level.text = _support.Count+"/"+model.Capacity;
        }

        _icon.enabled = true;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Supports/" + model.Icon);
        if (_locked != null)
            _locked.enabled = false;
        if (_open != null)
            _open.enabled = true;
    }

    /// <summary>
    /// Clears the unit and support references but keeps the last model; the open state image is
    /// switched on.
    /// </summary>
    public void HideIcon()
    {
        _unit = null;
        _support = null;
        _icon.enabled = false;
        _shadow.gameObject.SetActive(false);
        _level.text = string.Empty;
        if (_cadaver != null)
            _cadaver.gameObject.SetActive(false);
        if (_locked != null)
            _locked.enabled = false;
        if (_expa != null)
            _expa.gameObject.SetActive(false);
        if (_open != null)
            _open.enabled = true;
    }

    /// <summary>
    /// Does nothing on layouts without a locked image; otherwise it empties the slot, hides the
    /// open mark and shows the lock.
    /// </summary>
    public void SetLocked()
    {
        if (_locked != null)
        {
            HideIcon();
            if (_open != null)
                _open.enabled = false;
            _locked.enabled = true;
        }
    }

    public UserData.UserUnit Unit { get { return _unit; } }
    public StaticData.UnitModel UnitModel { get { return _model; } }
    public UserData.UserSupport Support { get { return _support; } }

    public void OnClick()
    {
        if (OnChangeState != null)
            OnChangeState(this);

    }
}
