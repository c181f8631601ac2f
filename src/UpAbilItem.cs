/*
 * One row for spending talents on either a hero ability or one ship stat, chosen by which Setup
 * overload ran. Up and down clicks change the hero's ability model or the ship stat at once, move
 * talents, count the net steps in _leveled, redraw through Refresh and fire OnChange. Refresh
 * picks the hero or ship layout by whether _model is set. It shows the next step's cost as plain
 * or locked text depending on whether talents cover it. A down click refunds exactly what the
 * matching up click took and stops at the Setup state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class UpAbilItem : MonoBehaviour
{
    private StaticData.AbilityModel _model;
    private UserData.UserUnit _hero;
    /// <summary>
    /// Net level steps taken since the last Setup; never below zero.
    /// </summary>
    private int _leveled = 0;

    private UserData.UserShip _ship;
    /// <summary>
    /// Which ship stat the row edits: 1 is capacity, 2 support, 3 repair bonus, and any other value
    /// hold.
    /// </summary>
    private int _shipAbil = 0;

    private Button _btnUp;
    private Button _btnDown;
    private Text _name;
    private Text _price;
    private Text _lockedPrice;
    private Text _level;
    private Image _icon;
    private VarParams _params;

    private Text _shipParams;

    private Slider _progress;
    private Text _progressVal;

    public int Avatar
    {
        get { return _model.Avatar; }
    }

    public int UpCount
    {
        get { return _leveled; }
    }

    public int Price
    {
        get
        {
            // Sums the cost of the levels gained, walking down from the current level with cost
            // (l-1)/2+1. For example, level 5 after 2 ups costs 3 for the step from 4 plus 2 for
            // the step from 3, 5 in total, matching what OnUpClick took. It reads _model, so it is
            // meant for hero rows.
            int res = 0;
            int l = _model.Level;
            for (int i = 0; i < _leveled; i++)
            {
                res += (l - 1) / 2 + 1;
                l--;
            }
            return res;
        }
    }

    public Action OnChange;
    public Action<StaticData.AbilityModel> OnInfo;


    void Awake()
    {
        // The lookups run once; a set _btnUp means they are already done.
        if (_btnUp != null)
        {
            return;
        }
        _btnUp = Helper.GetChild<Button>(gameObject, "btn_up");
        _btnDown = Helper.GetChild<Button>(gameObject, "btn_down");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _price = Helper.GetChild<Text>(gameObject, "txt_price");
        _lockedPrice = Helper.GetChild<Text>(gameObject, "txt_price_lock");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _icon = Helper.GetChild<Image>(gameObject, "btn_abilities_info");
        _params = Helper.GetChild<VarParams>(gameObject, "params");

        _shipParams = Helper.GetChild<Text>(gameObject, "txt_val");

        _progress = Helper.GetChild<Slider>(gameObject, "expa");
        _progressVal = Helper.GetChild<Text>(gameObject, "txt_expa");
    }

    public void OnUpClick()
    {
        if (_hero != null)
        {
            // The next hero level costs 1 + Level/2, so 3 from level 4; the model is swapped for
            // the same avatar's next level.
            var price = 1 + _model.Level / 2;
            var newab = DataStorage.Abilities.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1);
            _hero.Talents -= price;
            _model = newab;

        }
        else
        {
            int price;
            if (_shipAbil == 1)
            {
                // Ship steps cost 2 + stat/2, taken before the increment: 2 from 0 or 1, and 3
                // from 2.
                price = 2 + _ship.Capacity / 2;
                _ship.Capacity++;
            }
            else if (_shipAbil == 2)
            {
                price = 2 + _ship.Support / 2;
                _ship.Support++;
            }
            else if (_shipAbil == 3)
            {
                price = 2 + _ship.RepairBonus / 2;
                _ship.RepairBonus++;
            }
            else
            {
                price = 2 + _ship.Hold / 2;
                _ship.Hold++;
            }
            _ship.Talents -= price;
        }

        _leveled++;
        Refresh();

        if (OnChange != null)
        {
            OnChange();
        }
    }

    public void OnDownClick()
    {
        if (_leveled < 1)
        {
            return;
        }

        if (_hero != null)
        {
            // The refund uses the previous level, so it equals the cost the up click paid: going
            // back from 5 returns 1 + 4/2 = 3.
            var price = 1 + (_model.Level - 1) / 2;
            var newab = DataStorage.Abilities.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level - 1);
            _hero.Talents += price;
            _model = newab;
        }
        else
        {
            int price;
            if (_shipAbil == 1)
            {
                // Ships work the same way: going back from 3 to 2 refunds 2 + 2/2 = 3, the cost
                // paid going up from 2.
                price = 2 + (_ship.Capacity - 1) / 2;
                _ship.Capacity--;
            }
            else if (_shipAbil == 2)
            {
                price = 2 + (_ship.Support - 1) / 2;
                _ship.Support--;
            }
            else if (_shipAbil == 3)
            {
                price = 2 + (_ship.RepairBonus - 1) / 2;
                _ship.RepairBonus--;
            }
            else
            {
                price = 2 + (_ship.Hold - 1) / 2;
                _ship.Hold--;
            }
            _ship.Talents += price;
        }

        _leveled--;
        Refresh();

        if (OnChange != null)
        {
            OnChange();
        }
    }

    public void Setup(StaticData.AbilityModel abil, UserData.UserUnit hero)
    {
        _model = abil;
        _hero = hero;
        // Setup resets _leveled, so steps taken for an earlier item cannot be refunded here.
        _leveled = 0;
        _ship = null;
        _shipAbil = 0;
        Refresh();
    }

    public void Setup(UserData.UserShip ship, int shipAbil)
    {
        // Clearing _model makes Refresh draw the ship layout.
        _model = null;
        _hero = null;
        _leveled = 0;
        _ship = ship;
        _shipAbil = shipAbil;
        Refresh();
    }

    public void Refresh()
    {
        if (_model != null)
        {
            RefreshHero();
        }
        else
        {
            RefreshShip();
        }
    }

    private void RefreshHero()
    {
        _name.text = StaticData.Language.Get(_model.Title);
        _level.text = _model.Level.ToString();
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _model.Icon);
        var unit = DataStorage.Units[_hero.Unit];
        _params.SetupAbilityShort(_model, unit);
        var price = 1 + _model.Level / 2;
        // The cost goes to _price when affordable and to _lockedPrice otherwise, so only one of
        // them shows.
        _price.text = price <= _hero.Talents ? price.ToString() : string.Empty;
        _lockedPrice.text = price > _hero.Talents ? price.ToString() : string.Empty;

        // The highest level among abilities of the same avatar sets the end of the progress bar
        // and blocks up clicks at the top.
        var maxLevel = _model.Level;
        foreach (var ms in DataStorage.Abilities.Values.Where(x => x.Avatar == _model.Avatar))
        {
            if (ms.Level > maxLevel)
            {
                maxLevel = ms.Level;
            }
        }
        _progress.maxValue = maxLevel;
        _progress.value = _model.Level;
        _progressVal.text = _model.Level + "/" + maxLevel;


        _btnDown.gameObject.SetActive(_leveled > 0);
        _btnUp.gameObject.SetActive(price <= _hero.Talents && maxLevel > _model.Level);
    }


    private void RefreshShip()
    {
        int cur;

        var shipsModel = DataStorage.Ships[_ship.Ship];
        if (_shipAbil == 1)
        {
            _level.text = _ship.Capacity.ToString();
            // The shown value is the ship model's base plus the bought steps.
            _shipParams.text = (_ship.Capacity + shipsModel.Capacity).ToString();
            cur = 2 + _ship.Capacity / 2;
            _progress.maxValue = shipsModel.MaxCapacity;
            _progress.value = _ship.Capacity;
        }
        else if (_shipAbil == 2)
        {
            _level.text = _ship.Support.ToString();
            _shipParams.text = (_ship.Support + shipsModel.Support).ToString();
            cur = 2 + _ship.Support / 2;
            _progress.maxValue = shipsModel.MaxSupport;
            _progress.value = _ship.Support;
        }
        else if (_shipAbil == 3)
        {
            _level.text = _ship.RepairBonus.ToString();
            // Repair bonus shows as a percent: the ShipRepairCoef constant, default 0.1, times 100
            // per step, so 3 steps give 30%.
            var prec = Mathf.RoundToInt(DataStorage.GetConstant("ShipRepairCoef", 0.1f) * 100);
            _shipParams.text = (prec * _ship.RepairBonus) + "%";
            cur = 2 + _ship.RepairBonus / 2;
            _progress.maxValue = shipsModel.MaxRepair;
            _progress.value = _ship.RepairBonus;
        }
        else
        {
            _level.text = _ship.Hold.ToString();
            _shipParams.text = _ship.GetHoldRes().ToString();
            cur = 2 + _ship.Hold / 2;
            _progress.maxValue = shipsModel.MaxHold;
            _progress.value = _ship.Hold;
        }

        _price.text = cur <= _ship.Talents ? cur.ToString() : string.Empty;
        _lockedPrice.text = cur > _ship.Talents ? cur.ToString() : string.Empty;
        var val = Mathf.RoundToInt(_progress.value);
        var max = Mathf.RoundToInt(_progress.maxValue);
        _progressVal.text = val + "/" + max;


        _btnDown.gameObject.SetActive(_leveled > 0);
        // Up needs enough talents and room below the model's maximum for the stat.
        _btnUp.gameObject.SetActive(cur <= _ship.Talents && max > val);
    }

    public void OnInfoClick()
    {
        if (OnInfo != null)
        {
            // Ship rows pass null, since Setup for ships clears _model.
            OnInfo(_model);
        }
    }
}
