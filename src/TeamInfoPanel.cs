/*
 * Shows a team's health as a slider, an "hp/max" label and a red-to-green tint on three bar
 * images. Init must find the children before UpdateHealth has any effect, and the maximum is
 * learned from the largest value seen so far.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class TeamInfoPanel
{
    private Image  _health0;
    private Image  _health1;
    private Image  _health2;
    private Text   _hpVal;
    private Slider _bar;
    /// <summary>
    /// -1 means no value has been seen yet, so the first UpdateHealth sets the maximum.
    /// </summary>
    private int    _fullHp = -1;

    public void Init(Transform view)
    {
        // A missing "hp_bar" child leaves _bar null, and UpdateHealth then does nothing.
        _health0 = Helper.GetChild<Image>(view, "Image");
        _health1 = Helper.GetChild<Image>(view, "fill");
        _health2 = Helper.GetChild<Image>(view, "handle");
        _hpVal = Helper.GetChild<Text>(view, "txt_hp");
        _bar = Helper.GetChild<Slider>(view, "hp_bar");
    }

    public void UpdateHealth(int val)
    {
        if (_bar != null)
        {
            // The maximum only ever rises: e.g. 200 then 250 makes 250 the new full value.
            if (_fullHp < val)
            {
                _fullHp = val;
                _bar.maxValue = _fullHp;
            }
            val = Math.Min(val, _fullHp);
            val = Math.Max(val, 0);
            _bar.value = val;
            float ratio = ((float) val)/_fullHp;
            ratio = Mathf.Max(0, ratio);
            ratio = Mathf.Min(1, ratio);
            // Tint fades from green to red: e.g. 50 of 200 gives ratio 0.25 and colour (0.75,
            // 0.25, 0).
            _health0.color = new Color(1 - ratio, ratio, 0);
            _health1.color = new Color(1 - ratio, ratio, 0);
            _health2.color = new Color(1 - ratio, ratio, 0);
            _hpVal.text = val + "/" + _fullHp;
        }
    }
}
