/*
 * Writes a time value, formatted by UnixTimeStamp.GetDottedTimeSpan, into the child Text found in
 * Awake.
 */
using UnityEngine.UI;
public class BuildingUpgradeClock : GuiNode
{
    Text _clockText;
    public void Awake()
    {
        _clockText = GetComponentInChildren<Text>();
    }

    public void ShowTimer(int time)
    {
        _clockText.text = UnixTimeStamp.GetDottedTimeSpan(time);
    }
}
