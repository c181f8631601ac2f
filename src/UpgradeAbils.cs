/*
 * Hero talent screen. OnShow finds the hero whose ID is in _showParam, fills the header and lists
 * pooled ability rows, which report changes and info clicks back to this screen. The reset button
 * spends premium currency on CmdUnitResetAbils, and the upgrade button sends the chosen ability
 * codes through CmdUnitUpAbils; both then redraw by calling OnShow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
class UpgradeAbils : GuiScreen
{
    UserData.UserUnit _hero;
    GameObject _sample;

    UpAbilItem _lastItem;

    readonly List<UpAbilItem> _items = new List<UpAbilItem>();

    Image _icon;
    Slider _expa;
    Text _level;
    Text _expaVal;
    Text _name;
    Text _points;
    Text _resetPrice;

    // popup
    GameObject _abilPopup;
    /// <summary>
    /// Popup that shows one ability's parameters, title and description.
    /// </summary>
    VarParams _abilParams;
    Text _abilName;
    Text _abilDesc;

    protected override void OnStart()
    {
        base.OnStart();
        _sample = GetChild<UpAbilItem>("abilities").gameObject;
        _icon = GetChild<Image>("hero_icon");
        _expa = GetChild<Slider>("expa");
        _level = GetChild<Text>("txt_level");
        _expaVal = GetChild<Text>("txt_expa");
        _points = GetChild<Text>("txt_points");
        _resetPrice = GetChild<Text>("txt_real");
        _name = GetChild<Text>("txt_name");

        _abilPopup = GetChild<Image>("popup").gameObject;
        _abilParams = Helper.GetChild<VarParams>(_abilPopup, "params");
        _abilName = Helper.GetChild<Text>(_abilPopup, "txt_name");
        _abilDesc = Helper.GetChild<Text>(_abilPopup, "txt_desc");
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        _abilPopup.SetActive(false);
        // _showParam is taken as the hero's user unit ID.
        _hero = DataStorage.UserUnits.Units.Find(x => x.ID == _showParam);
        StaticData.UnitModel model = DataStorage.Units[_hero.Unit];
        _name.text = StaticData.Language.Get(model.Title);
        _points.text = _hero.Talents.ToString();
        // The reset cost is the TalentsResetPricePerLevel constant (default 1 passed to
        // GetConstant) times level minus one; level 5 with a constant of 10 shows 40, and level 1
        // shows 0.
        _resetPrice.text = (DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (model.Level - 1)).ToString();
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub + "_info");
        _expa.maxValue = model.ExpLevel;
        _expa.value = _hero.Exp;
        _expaVal.text = _hero.Exp + "/" + model.ExpLevel;
        _level.text = model.Level.ToString();

        _sample.SetActive(true);
        int idx = 0;

        List<UserData.HeroAbility> abilities = DataStorage.UserHeroAbilities.HeroAbilities.FindAll(x => x.UserUnit == _hero.ID);
        // Rows are ordered by the ability's Avatar, ascending.
        abilities.Sort((x, y) => DataStorage.Abilities[x.Ability].Avatar - DataStorage.Abilities[y.Ability].Avatar);
        foreach (UserData.HeroAbility item in abilities)
        {
            StaticData.AbilityModel aModel = DataStorage.Abilities[item.Ability];
            int cnt = DataStorage.Abilities.Values.Count(x => x.Avatar == aModel.Avatar);
            // Abilities whose Avatar is shared by fewer than two static ability models get no row.
            if (cnt < 2)
                continue;

            if (idx >= _items.Count)
            {
                UpAbilItem newItem = Helper.Clone<UpAbilItem>(_sample.gameObject);
                newItem.OnChange += OnChangeAbility;
                newItem.OnInfo += OnInfo;
                _items.Add(newItem);
            }

            _lastItem = _items[idx];
            _lastItem.gameObject.SetActive(true);
            _items[idx++].Setup(aModel, _hero);
        }
        _sample.SetActive(false);
        while (idx < _items.Count)
            _items[idx++].gameObject.SetActive(false);
    }

    /// <summary>
    /// Any row change refreshes every row and the shown talent count.
    /// </summary>
    void OnChangeAbility()
    {
        foreach (UpAbilItem item in _items)
            item.Refresh();
        _points.text = _hero.Talents.ToString();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_up_skull")
        {
            // The price is read back from the label OnShow wrote, so it matches what the player
            // saw.
            int price = Helper.Parse(_resetPrice.text);
            if (price > DataStorage.UserRes.Real)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                return;
            }
            new CmdUnitResetAbils(_hero).DoIt();
            OnShow();
            return;
        }

        if (btn.name == "btn_up_gold")
        {
            int price = 0;
            List<int> upCodes = new List<int>();
            // Hidden rows are left from an earlier hero and hold nothing for this one.
            foreach (UpAbilItem item in _items.Where(x => x.gameObject.activeSelf))
            {
                // Each row adds its Avatar once per pending step; rows with UpCount 2 and 1 and
                // Avatars 3 and 7 give the codes 3, 3, 7.
                for (int i = 0; i < item.UpCount; i++)
                    upCodes.Add(item.Avatar);
                price += item.Price;
            }

            // The visible rows' Price total is added to Talents before the command is built.
            _hero.Talents += price;
            if (upCodes.Count > 0)
                new CmdUnitUpAbils(_hero, upCodes).DoIt();
            OnShow();
            return;
        }

        if (btn.name == "btn_armory_popup")
        {
            _abilPopup.SetActive(false);
            return;
        }

        // Any other button also adds the visible rows' Price total to Talents before the base
        // handling runs.
        int pr = 0;
        foreach (UpAbilItem item in _items.Where(x => x.gameObject.activeSelf))
            pr += item.Price;

        _hero.Talents += pr;
        base.OnBtnClick(btn);
    }


    void OnInfo(StaticData.AbilityModel model)
    {
        _abilPopup.gameObject.SetActive(true);
        // Parameters are shown against this hero's unit model.
        _abilParams.SetupAbility(model, DataStorage.Units[_hero.Unit]);
        _abilName.text = StaticData.Language.Get(model.Title);
        _abilDesc.text = StaticData.Language.Get(model.Description);
    }

    void Update()
    {
        if (_lastItem != null)
            _lastItem.gameObject.ResizeScrollerContext(false);
    }
}
