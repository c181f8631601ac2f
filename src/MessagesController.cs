/*
 * Shows timed toast messages through one instance registered in OnStart, and opens the shared
 * not-enough and confirm screens through ScreenManager. Static message calls made before OnStart
 * do nothing, and so do the screen calls when the screen is missing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class MessagesController : GuiScreen
{
    private Text _text;
    private float _hideText;

    private static MessagesController _instance;

    protected override void OnStart()
    {
        base.OnStart();
        _text = GetComponentInChildren<Text>();
        _instance = this;
        Visible = false;
    }

    void Update()
    {
        if (Visible)
        {
            // _hideText is an absolute time since level load, so a message hides on the first
            // frame past it.
            if (Time.timeSinceLevelLoad >= _hideText)
            {
                Visible = false;
            }
            
        }    
    }

    private void _showMessage(string text, float showTime = 3f)
    {
        _text.text = text;
        // For example, a message shown at 12s with the default 3s hides once 15s have passed.
        _hideText = Time.timeSinceLevelLoad + showTime;
        Visible = true;
    }

    public static void ShowMessage(string text, float showTime = 3f)
    {
        if (_instance != null)
        {
            _instance._showMessage(text, showTime);
        }
    }

    public static void Hide()
    {
        if (_instance != null)
        {
            // Zero has always passed already, so the next Update hides the message.
            _instance._hideText = 0f;
        }
    }

    public static void ShowNotEnoughtForPrice(int wood, int stone, int gold, int skull = 0)
    {
        var ref_res = ScreenManager.Instance.GetScreen("not_enought") as NotEnought;
        if (ref_res != null)
        {
            ref_res.gameObject.SetActive(true);
            ref_res.SetupPrice(wood, stone, gold, skull);
            
            ScreenManager.Instance.SwitchScreen("not_enought", null, null);
        }
    }


    public static void ShowConfirm(string msg, Action onYes, Action onNo = null, bool showNo = true, string caption = "")
    {
        var wnd = ScreenManager.Instance.GetScreen("confirm") as ConfirmWindow;
        if (wnd != null)
        {
            wnd.gameObject.SetActive(true);
            wnd.Setup(msg, caption, showNo);
            // Without a No button, both outcomes run onYes.
            if (!showNo)
            {
                ScreenManager.Instance.SwitchScreen("confirm", onYes, onYes);
            }
            else
            {
                ScreenManager.Instance.SwitchScreen("confirm", onYes, onNo);
            }
        }
    }
}
