/*
 * Hero-pick screen for three fixed level-1 units, each looked up by prefab name in the static unit
 * data. OnShow writes their localized titles into three text fields. A play button requests the
 * purchase of that unit from the server, and clicking the unit itself opens its info screen by ID.
 * When a purchase completes, the returned unit and hero abilities are added to local user data and
 * the screen goes back. Update keeps camera dragging disabled every frame.
 */
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using utils;

class ChoiseHero : GuiScreen
{
    public ChoiseHero()
    {
        IsOver = true;
    }

    public override void OnShow()
    {
        base.OnShow();

        // Each lookup takes the first unit with level 1 and the given prefab. If none matches,
        // that text field keeps whatever text it already had.
        UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
        if (unit != null)
        {
            this.GetChild<Text>("txt_name0").text = Language.Get(unit.Title);
        }
        unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
        if (unit != null)
        {
            this.GetChild<Text>("txt_name1").text = Language.Get(unit.Title);
        }
        unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
        if (unit != null)
        {
            this.GetChild<Text>("txt_name2").text = Language.Get(unit.Title);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        // Play buttons start a buy request that calls OnCompleteBuy when it finishes, while bare
        // unit names open the unit info screen. If the unit is not found, the click does nothing
        // in these branches.
        if (btn.name == "btn_play_bar_king")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
            if (unit != null)
            {
                Helper.DoComplexRequest("inn/buy/" + unit.ID, OnCompleteBuy);
            }
        }
        else if (btn.name == "btn_play_lychnica")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
            if (unit != null)
            {
                Helper.DoComplexRequest("inn/buy/" + unit.ID, OnCompleteBuy);
            }
        }
        else if (btn.name == "btn_play_boec")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
            if (unit != null)
            {
                Helper.DoComplexRequest("inn/buy/" + unit.ID, OnCompleteBuy);
            }
        }
        else if (btn.name == "bar_king")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "bar_king");
            if (unit != null)
            {
                _manager.SwitchScreen("unit_info  " + unit.ID);
            }
        }
        else if (btn.name == "lychnica")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "lychnica");
            if (unit != null)
            {
                _manager.SwitchScreen("unit_info  " + unit.ID);
            }
        }
        else if (btn.name == "boec")
        {
            UnitModel unit = DataStorage.Units.Values.FirstOrDefault(x => x.Level == 1 && x.Prefub == "boec");
            if (unit != null)
            {
                _manager.SwitchScreen("unit_info  " + unit.ID);
            }
        }

        // The base handler runs for every click, including the ones handled above, because this
        // call is not in an else branch.
        base.OnBtnClick(btn);
    }

    private void OnCompleteBuy(JSONNode answer)
    {
        // The reply's Unit entry and every HeroAbilities element are appended to local user data
        // before returning to the previous screen.
        UserData.UserUnit hero = UserData.UserUnit.FromJson(answer["Unit"]);
        DataStorage.UserUnits.Units.Add(hero);
        JSONArray abs = answer.GetArray("HeroAbilities");
        for (int i = 0; i < abs.Count; i++)
        {
            DataStorage.UserHeroAbilities.HeroAbilities.Add(UserData.HeroAbility.FromJson(abs[i]));
        }
        _manager.MoveScreenBack();
    }

    private void Update()
    {
        // выключить скролл
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
    }
}
