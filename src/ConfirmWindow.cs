/*
 * Modal prompt where Setup fills the message and caption and chooses which buttons are visible,
 * and each click runs the matching stored handler before the screen closes.
 */
using UnityEngine.UI;
class ConfirmWindow : GuiScreen
{
    Text _text;
    Text _caption;

    public ConfirmWindow()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _text = GetChild<Text>("Text");
        _caption = GetChild<Text>("txt_caption");
    }

    public void Setup(string text, string caption = "", bool showNo = true)
    {
        _text.text = text;
        // An empty or null caption falls back to the localized "confirm_caption" text.
        _caption.text = string.IsNullOrEmpty(caption) ? StaticData.Language.Get("confirm_caption") : caption;
        // With showNo false, only the "repeat" button is visible, and it runs the same handler as
        // yes.
        GetButton("btn_yes").Obj.gameObject.SetActive(showNo);
        GetButton("btn_no").Obj.gameObject.SetActive(showNo);
        GetButton("repeat").Obj.gameObject.SetActive(!showNo);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_yes" || btn.name == "repeat")
        {
            if (_handler0 != null)
                _handler0();
        }
        else if (btn.name == "btn_no" || btn.name == "btn_close")
        {
            if (_handler1 != null)
                _handler1();
        }
        // This runs after every click, including unmatched buttons, so any press closes the
        // window.
        _manager.MoveScreenBack();
    }
}
