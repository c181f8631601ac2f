using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The road of an act on the adventure screen. Its slider runs from the first island (0) to the
/// last (1); moving it reports the new position through OnChangeRoadPos.
/// </summary>
internal class ActRoad : MonoBehaviour
{
    public Action<float> OnChangeRoadPos;

    private Slider _slider;
    private float _pos;

    /// <summary>
    /// Puts the slider on the last island the player has reached in the act, out of 20, without
    /// reporting it.
    /// </summary>
    public void Setup(int act)
    {
        _slider = GetComponentInChildren<Slider>();
        var won = DataStorage.UserAdventures.Adventures.Count(x => DataStorage.Adventures[x.Adventure].Act == act);
        _slider.value = _pos = Mathf.Min(won, 19) / 20f;
    }

    private void Update()
    {
        if (_slider == null || _slider.value == _pos) return;
        _pos = _slider.value;
        if (OnChangeRoadPos != null)
            OnChangeRoadPos(_pos);
    }
}
