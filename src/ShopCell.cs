/*
 * Shop card for one unit, showing portrait, name, and gold and crystal prices. The card is locked
 * when the building for the unit's kind (castle for heroes, barracks otherwise) is below the
 * unit's required level; a locked card greys the portrait and shows the restriction text. A null
 * unit gives an empty portrait and a grey card. The info and buy handlers pass the current unit to
 * OnInfo and OnBuy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour
{
    private Image _portrait = null;
    private Image _grey = null;
    private Image _shadow;
    private Image _infoSign = null;
    private Text _unitName = null;
    private Text _unitPrice = null;
    private Text _unitRealPrice = null;
    private GameObject _restriction;
    private Text _restrictionText;
    private Button _buy;
    private Button _real;
    private Button _info;
    private StaticData.UnitModel _unit;
    public Material Grayscale;

    public Action<StaticData.UnitModel> OnInfo;
    public Action<StaticData.UnitModel> OnBuy;

    private void Awake()
    {
        // The child lookups run once; a found portrait marks them done.
        if (_portrait != null)
        {
            return;
        }

        _unitPrice = Helper.GetChild<Text>(gameObject, "txt_price");
        _unitRealPrice = Helper.GetChild<Text>(gameObject, "txt_real_price");
        _restrictionText = Helper.GetChild<Text>(gameObject, "txt_restriction");

        _restriction = Helper.GetChild<Image>(gameObject, "shadow").gameObject;
        _buy = Helper.GetChild<Button>(gameObject, "btn_buy");
        _real = Helper.GetChild<Button>(gameObject, "btn_real_buy");
        _info = Helper.GetChild<Button>(gameObject, "btn_info");
        _grey = Helper.GetChild<Image>(gameObject, "btn_grey");
        _portrait = Helper.GetChild<Image>(gameObject, "icon");

        // The name shadow and name text are children of the info button, not of the card root.
        _shadow = Helper.GetChild<Image>(_info.gameObject, "name_shadow");
        _unitName = Helper.GetChild<Text>(_info.gameObject, "txt_unit_name");
        _infoSign = Helper.GetChild<Image>(gameObject, "info");
    }

    public void SetUnit(StaticData.UnitModel unit)
    {
        _unit = unit;
        if (_unit != null)
        {
            var buildingType = _unit.UnitType == StaticData.UnitType.Hero ? StaticData.BuildingType.Castle : StaticData.BuildingType.Barracks;
            int level = UserData.UserBuilding.GetBuildingLevelOfType(buildingType);
            // Barracks at level 2 with a RestrictionValue of 3 locks the card.
            _restriction.SetActive(level < _unit.RestrictionValue);
            _restrictionText.text = string.Format(StaticData.Language.Get("InnRestrictionLevel"), _unit.RestrictionValue);
            _portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Prefub);
            _unitPrice.text = _unit.PriceGold.ToString();
            _unitRealPrice.text = _unit.PriceCrystals.ToString();
            _unitName.text = StaticData.Language.Get(_unit.Title);
        }
        else
        {
            _restriction.SetActive(false);
            _portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
        }

        // The lines below read the lock overlay's state set above, so it must be set first; for a
        // null unit it is off.
        _shadow.enabled = !_restriction.activeSelf && _unit != null;
        _unitName.enabled = !_restriction.activeSelf && _unit != null;
        _portrait.material = _restriction.activeSelf ? Grayscale: null;
        // A buy button shows only for an unlocked unit that has a price in that currency; a price
        // of 0 hides it.
        _buy.gameObject.SetActive(_unit != null && !_restriction.activeSelf && unit.PriceGold > 0);
        _real.gameObject.SetActive(_unit != null && !_restriction.activeSelf && unit.PriceCrystals > 0);
        _grey.gameObject.SetActive(_unit == null || _restriction.activeSelf);
        // Info stays clickable on a locked card, but not on an empty one.
        _info.interactable = (_unit != null);
        _infoSign.enabled = !_restriction.activeSelf && _unit != null;
    }

    public void OnInfoCLicked()
    {
        if (OnInfo != null)
        {
            OnInfo(_unit);
        }
    }

    /// <summary>
    /// Passes the current unit, which is null on an empty card.
    /// </summary>
    public void OnBuyUnitClicked()
    {
        if (OnBuy != null)
        {
            OnBuy(_unit);
        }
    }
}
