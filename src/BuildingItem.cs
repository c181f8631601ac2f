/*
 * Shows a building's portrait, its localized name and the level at which it unlocks, all filled by
 * Setup from a BuildingModel.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class BuildingItem : MonoBehaviour
{
    private Image _icon;
    private Text _level;
    private Text _name;

    private void Awake()
    {
        // ReSharper disable once CompareOfFloatsByEqualityOperator
        if (_icon != null)
            return;

        // ReSharper disable once PossibleNullReferenceException
        _icon = Helper.GetChild<Image>(gameObject, "portrait");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
    }

    public void Setup(BuildingModel model)
    {
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + model.Sprite);
        // The localized unlock_level string is a format template that receives the model's Level;
        // the name child is optional and checked for null.
        _level.text = string.Format(Language.Get("unlock_level"), model.Level);
        if (_name != null)
            _name.text = Language.Get(model.Title);
    }
}
