/*
 * List cell for one unit model: Setup stores the unit and loads its portrait, and a click passes
 * the cell to OnInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class InnInfoItem : MonoBehaviour
{

    public StaticData.UnitModel Unit;

    Image _icon;
    public Action<InnInfoItem> OnInfo;
    void Awake()
    {
        // Skips the lookup when the icon is already cached.
        if (_icon != null)
            return;

        _icon = Helper.GetChild<Image>(gameObject, "portrait");
    }
    public void Setup(StaticData.UnitModel unit)
    {
        Unit = unit;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + Unit.Prefub);
    }

    public void OnClick()
    {
        if (OnInfo != null)
            OnInfo(this);
    }
}
