/*
 * Fills a unit info popup with the unit's title, the damage it dealt and the experience it gained,
 * and flips the popup to any side of its anchor. Awake caches the child widgets, and its guard
 * makes repeated calls skip the lookup.
 */
using UnityEngine;
using UnityEngine.UI;

class CrewInfoPopup : MonoBehaviour
{
    Text _name;
    Text _expa;
    Text _damage;
    Slider _expaVal;
    Image _border;

    void Awake()
    {
        if (_name != null)
        {
            return;
        }

        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _expa = Helper.GetChild<Text>(gameObject, "txt_expa");
        _damage = Helper.GetChild<Text>(gameObject, "txt_damage");
        _expaVal = Helper.GetChild<Slider>(gameObject, "expa");
        _border = Helper.GetChild<Image>(gameObject, "border");
    }

    /// <summary>
    /// Vertical mirrors the border on Y and moves up by the popup's height. Horisontal mirrors it
    /// on X and moves left by the width. Both does both. Any other value resets the mirroring
    /// without moving the popup.
    /// </summary>
    public void SetPosition(PopupPosition pos)
    {
        if (pos == PopupPosition.Vertical)
        {
            _border.transform.localScale = new Vector3(1, -1, 1);
            var rect = transform.localPosition;
            rect.y += GetComponent<RectTransform>().rect.height;
            transform.localPosition = rect;
        }
        else if (pos == PopupPosition.Horisontal)
        {
            _border.transform.localScale = new Vector3(-1, 1, 1);
            var rect = transform.localPosition;
            rect.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = rect;
        }
        else if (pos == PopupPosition.Both)
        {
            _border.transform.localScale = new Vector3(-1, -1, 1);
            var rect = transform.localPosition;
            rect.y += GetComponent<RectTransform>().rect.height;
            rect.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = rect;
        }
        else
        {
            _border.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void Show(UnitController unit, UserData.UserUnit userUnit, int expa)
    {
        var model = DataStorage.Units[userUnit.Unit];
        _name.text = StaticData.Language.Get(model.Title);
        _damage.text = string.Format(StaticData.Language.Get("unit_gain_dmg"), unit.DoesDamage);
        _expa.text = string.Format(StaticData.Language.Get("unit_gain_exp"), expa);
        // The slider spans the model's ExpLevel and shows the unit's current Exp against it.
        _expaVal.maxValue = model.ExpLevel;
        _expaVal.value = userUnit.Exp;
    }
}
