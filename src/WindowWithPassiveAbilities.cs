/*
 * Base screen that keeps a pool of passive ability icons cloned from the "btn_passive" template.
 * ShowPassiveAbilities fills one icon per non-active ability of a unit, then a crit icon if the
 * unit has a crit chance, and hides the rest. Each clone's click goes to the virtual OnInfo, which
 * subclasses override. OnStart must run before ShowPassiveAbilities so the template is found.
 */
using UnityEngine;
using System.Collections.Generic;
using StaticData;

class WindowWithPassiveAbilities : GuiScreen
{
    /// <summary>
    /// Protected so subclasses can clear the icons' slot highlights.
    /// </summary>
    protected readonly List<AbilityItem> _passiveAbilities = new List<AbilityItem>();
    private AbilityItem _passiveSample;

    protected override void OnStart()
    {
        base.OnStart();
        
        _passiveSample = GetChild<AbilityItem>("btn_passive");
    }
    
    protected void ShowPassiveAbilities(UnitModel unit)
    {
        int counter = 0;
        List<UnitAblititiesModel> abilities = DataStorage.UnitAbilities.UnitAbilities.FindAll(x => x.Unit == unit.ID);

        foreach (UnitAblititiesModel unitAbilitie in abilities)
        {
            AbilityModel item = DataStorage.Abilities[unitAbilitie.Ability];
            // Active abilities get no icon here.
            if (item.AbilityType == AbilityType.Active)
            {

            }
            else
            {
                if (counter >= _passiveAbilities.Count)
                {
                    // The template is on only while it is cloned and is switched off again.
                    _passiveSample.gameObject.SetActive(true);
                    AbilityItem ability = Helper.Clone<AbilityItem>(_passiveSample.gameObject);
                    ability.OnInfo += OnInfo;
                    _passiveAbilities.Add(ability);
                    _passiveSample.gameObject.SetActive(false);
                }
                _passiveAbilities[counter++].Setup(item);
            }
        }
        // The crit icon comes after all passive abilities.
        if(unit.CritChance > 0)
        {
            if (counter >= _passiveAbilities.Count)
            {
                _passiveSample.gameObject.SetActive(true);
                AbilityItem ability = Helper.Clone<AbilityItem>(_passiveSample.gameObject);
                ability.OnInfo += OnInfo;
                _passiveAbilities.Add(ability);
                _passiveSample.gameObject.SetActive(false);
            }
            _passiveAbilities[counter++].SetupCrit();
        }

        // Hides leftover pooled items from a previous unit. AbilityItem's Setup and SetupCrit
        // activate the items they fill, so a hidden item comes back when it is used again.
        while (counter < _passiveAbilities.Count)
        {
            _passiveAbilities[counter++].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    protected virtual void OnInfo(AbilityItem item) {}
}
