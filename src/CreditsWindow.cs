/*
 * Shows a credits list that scrolls itself: each time the screen is shown it jumps to the top,
 * waits 2.5 seconds, then scrolls toward the bottom and stops there.
 */
using UnityEngine;
using UnityEngine.UI;

internal class CreditsWindow : GuiScreen
{
    private ScrollRect _scroller;
    private float _wait;

    public CreditsWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        _scroller = this.GetChild<ScrollRect>("scroller");
    }

    public override void OnShow()
    {
        base.OnShow();

        // In ScrollRect, 1 is the top and 0 the bottom.
        _scroller.verticalNormalizedPosition = 1.0f;
        _wait = 2.5f;
    }

    private void Update()
    {
        if (_wait > 0f)
        {
            _wait -= Time.deltaTime;
            return;
        }

        if (_scroller.verticalNormalizedPosition > 0f)
        {
            // At a tenth of the range per second, a full scroll from 1 to 0 takes about 10
            // seconds.
            _scroller.verticalNormalizedPosition -= Time.deltaTime * 0.1f;
        }
    }
}
