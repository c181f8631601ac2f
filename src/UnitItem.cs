/*
 * Shows one unit slot: portrait, name, level and info icon for a unit, or an empty portrait with
 * the rest hidden when there is no unit. The info click hands the stored unit to the OnInfo
 * subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnitItem : MonoBehaviour
{

    private UserData.UserUnit _unit;

    private Image _info;
    private Image _shadow;
    private Image _portrait;
    private Text _unitName;
    private Text _unitLevel;

    public Action<UserData.UserUnit> OnInfo;

    void Awake()
	{
        // A set portrait means the lookups were already done.
        if (_portrait != null)
        {
            return;
        }

        _info = Helper.GetChild<Image>(gameObject, "info");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");
        _portrait = Helper.GetChild<Image>(gameObject, "icon");
        _unitName = Helper.GetChild<Text>(gameObject, "txt_name");
        _unitLevel = Helper.GetChild<Text>(gameObject, "txt_level");
    }

    public void SetUnit(UserData.UserUnit unit, StaticData.UnitModel model)
    {
        _unit = unit;

        // Visibility follows the unit alone; when it is null the model is not read.
        _unitName.enabled = (unit != null);
        _unitLevel.enabled = (unit != null);
        _info.enabled = (unit != null);
        _shadow.enabled = (unit != null);

        if (unit == null)
        {
            _portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
            return;
        }

        _unitName.text = StaticData.Language.Get(model.Title);
        // The level comes from the model and is formatted into a localized template.
        _unitLevel.text = string.Format(StaticData.Language.Get("unit_level"), model.Level);

        _portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);
    }

    public void OnInfoClick()
    {
        if (OnInfo != null)
        {
            OnInfo(_unit);
        }
    }
}
