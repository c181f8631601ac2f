/*
 * Wraps a price view object: Setup writes an integer amount into its text child and optionally
 * swaps the currency icon, and Visible shows or hides the whole view.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

internal class PriceBlock
{
    public PriceBlock(GameObject view)
    {
        _view = view;
        _val = Helper.GetChild<Text>(_view, "txt_price_val");
        _icon = Helper.GetChild<Image>(_view, "price_icon");
    }

    public bool Visible
    {
        get { return _view.activeSelf; }
        set { _view.SetActive(value); }
    }

    private GameObject _view;
    private Text       _val;
    private Image      _icon;

    public void Setup(int val, Sprite icon)
    {
        _val.text = val.ToString();
        // A null icon leaves the sprite the view already shows.
        if (icon != null) _icon.sprite = icon;
    }
}
