/*
 * Shows the gold and crystal resurrection prices for a user unit and keeps that unit in Unit for
 * whoever handles the choice. SetPosition mirrors the border and moves the popup by its own size
 * so it can open above or to the left of where it was placed.
 */
using UnityEngine;
using UnityEngine.UI;

class CrewResurectPopup : MonoBehaviour
{
    public UserData.UserUnit Unit { get; private set; }

    private Text _goldPrice;
    private Text _realPrice;
    private Image _border;

    private void Awake()
    {
        if (_goldPrice != null) return;

        _goldPrice = Helper.GetChild<Text>(gameObject, "txt_gold");
        _realPrice = Helper.GetChild<Text>(gameObject, "txt_real");
        _border = Helper.GetChild<Image>(gameObject, "border");
    }

    /// <summary>
    /// Vertical flips the border on y and moves the popup up by its height, Horisontal flips it on
    /// x and moves it left by its width, Both does both, and any other value only resets the scale.
    /// Offsets are added to the current localPosition, so each call shifts the popup again.
    /// </summary>
    public void SetPosition(PopupPosition pos)
    {
        if (pos == PopupPosition.Vertical)
        {
            _border.transform.localScale = new Vector3(1f, -1f, 1f);
            var p = transform.localPosition;
            p.y += GetComponent<RectTransform>().rect.height;
            transform.localPosition = p;
        }
        else if (pos == PopupPosition.Horisontal)
        {
            _border.transform.localScale = new Vector3(-1f, 1f, 1f);
            var p = transform.localPosition;
            p.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = p;
        }
        else if (pos == PopupPosition.Both)
        {
            _border.transform.localScale = new Vector3(-1f, -1f, 1f);

            var p = transform.localPosition;
            p.y += GetComponent<RectTransform>().rect.height;
            p.x -= GetComponent<RectTransform>().rect.width;
            transform.localPosition = p;
        }
        else
        {
            _border.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void Show(UserData.UserUnit unit)
    {
        Unit = unit;
        // Prices come from the static unit data for the unit's type, not from the user unit
        // itself.
        var unitInfo = DataStorage.Units[Unit.Unit];
        _goldPrice.text = unitInfo.ResPriceGold.ToString();
        _realPrice.text = unitInfo.ResPriceCrystals.ToString();
    }
}
