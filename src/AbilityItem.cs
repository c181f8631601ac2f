using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Базовый класс для элемента отображения в списке способностей.
/// </summary>
internal class AbilityItem : MonoBehaviour
{
    #region Variables

    private StaticData.AbilityModel _model;
    private Text _title;
    private Image _icon;
    private Image _slot;

    public Action<AbilityItem> OnInfo;

    #endregion
    #region MonoBehaviour methods

    private void Awake()
    {
        // A set _title means setup has run; with no "txt_name" child the lookups simply run again.
        if (_title != null)
        {
            return;
        }

        _title = Helper.GetChild<Text>(gameObject, "txt_name");
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        // Items without an "icon" child use their own Image as the icon.
        if (_icon == null)
        {
            _icon = GetComponent<Image>();
        }

        _slot = Helper.GetChild<Image>(gameObject, "slot");
    }

    #endregion
    #region Properties

    public StaticData.AbilityModel Model { get { return _model; } }

    #endregion
    #region Public methods

    /// <summary>
    /// Установка данных в элемент.
    /// </summary>
    /// <param name="model">Данные элемента.</param>
    public void Setup(StaticData.AbilityModel model)
    {
        _model = model;
        gameObject.SetActive(true);

        // The title is optional; the icon is required, and a null model throws on model.Title or
        // model.Icon.
        if (_title != null)
        {
            _title.text = StaticData.Language.Get(model.Title);
        }

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + model.Icon);
    }

    /// <summary>
    /// Установка иконки крита.
    /// </summary>
    public void SetupCrit()
    {
        // Model is null for the crit item, so OnInfo handlers must handle a null Model.
        _model = null;
        gameObject.SetActive(true);
        if (_title != null)
        {
            _title.text = StaticData.Language.Get("crit_chance");
        }

        _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + "critical_heat");
    }

    /// <summary>
    /// Обработка нажатия по элементу.
    /// </summary>
    public void OnClick()
    {
        if (OnInfo != null)
        {
            OnInfo(this);
        }
    }

    /// <summary>
    /// Обработка видимости слота у кнопки.
    /// </summary>
    /// <param name="val">Видимо или нет.</param>
    public void SetSlotVisible(bool val)
    {
        // Needs a "slot" child; items without one throw here.
        _slot.gameObject.SetActive(val);
    }

    #endregion
}
