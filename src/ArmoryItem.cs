/*
 * Displays one support slot with its icon, name, level and owned charges, and reports selection
 * through OnInfo. Setup accepts null to show an empty slot: the texts are blanked, the icon and
 * shadow are hidden, and an attached Toggle is made non-interactable.
 */
using System;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

internal class ArmoryItem : MonoBehaviour
{
    private SupportModel _model;
    private Image _icon;
    private Text _charges;
    private Text _name;
    private Text _level;
    private Image _shadow;

    public Action<ArmoryItem> OnInfo;

    private void Awake()
    {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (_icon != null)
            return;

        // ReSharper disable once PossibleNullReferenceException
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        _charges = Helper.GetChild<Text>(gameObject, "txt_charges");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
    }

    public void OnSelect()
    {
        if (OnInfo != null)
            OnInfo(this);
    }

    /// <summary>
    /// The charges, name, level and shadow children are each checked for null before use, so
    /// layouts without them still work; the icon has no such check.
    /// </summary>
    public void Setup(SupportModel model)
    {
        _model = model;

        if (_charges != null)
        {
            if (_model != null)
            {
                // The owned count comes from the user's support entry with this ID, or 0 when none
                // exists; for example, 3 owned with Capacity 5 shows "3/5".
                var supp = DataStorage.UserSupports.Support.FirstOrDefault(x => x.Support == _model.ID);
                if (supp != null)
                    _charges.text = supp.Count + "/" + _model.Capacity;
                else
                    _charges.text = "0/" + _model.Capacity;
            }
            else
                _charges.text = string.Empty;
        }

        if (_name != null)
        {
            _name.text = _model != null
                ? StaticData.Language.Get(model.Title)
                : string.Empty;
        }

        if (_model != null)
        {
            // ReSharper disable once PossibleNullReferenceException
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Supports/" + _model.Icon);

            if (_level != null) _level.text = _model.Level.ToString();
        }

        // ReSharper disable once PossibleNullReferenceException
        _icon.enabled = _model != null;

        if (_shadow != null)
            _shadow.gameObject.SetActive(_model != null);

        //update for toggle
        var comp = GetComponent<Toggle>();
        if (comp != null)
            comp.interactable = _model != null;
    }

    /// <summary>
    /// Returns the model from the last Setup, which is null for an empty slot.
    /// </summary>
    public SupportModel Model
    {
        get { return _model; }
    }
}
