/*
 * Runs a global chat window over the separate Server.Chat connection. OnShow connects to the chat
 * host and sends a login message. Update then drains every pending message each frame into one
 * text block. OnEditBox is hooked to the input field's end-of-edit event and sends the typed line
 * as JSON. Closing the window disconnects before the base handler runs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using utils;

// ReSharper disable once CheckNamespace
internal class ChatWindow : GuiScreen
{
    private GameObject _sampleLeft;
    private GameObject _sampleRight;
    private InputField _edit;
    private ScrollRect _scroller;
    private Text _chat;

    public ChatWindow()
    {
        
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Both message templates are hidden. All messages are appended to the single txt_chat
        // text.
        _sampleLeft = this.GetChild<ChatMessage>("chat_left").gameObject;
        _sampleLeft.SetActive(false);

        _sampleRight = this.GetChild<ChatMessage>("chat_right").gameObject;
        _sampleRight.SetActive(false);

        _edit = this.GetChild<InputField>("edit_box_insert");
        _edit.onEndEdit.AddListener(OnEditBox);
        _scroller = this.GetChild<ScrollRect>("scroller ");
        _chat = this.GetChild<Text>("txt_chat");
        _chat.text = string.Empty;
    }

    public override void OnShow()
    {
        base.OnShow();
        var island = Camera.main.GetComponent<CameraIsland>();
        if (island != null)
        {
            island.DragEnabled = false;
        }
        Server.Chat.ConnectToActiveServer(Net.ChatHost, Net.ChatPort);
        Server.Chat.Push("{\"login\":1}");
    }

    private void Update()
    {
        Server.Chat.DoUpdate();
        // A while loop drains every waiting message in one frame.
        while (Server.Chat.HaveData )
        {
            var data = Server.Chat.GetData();

            var id = data.GetInt("id", 0);
            if (_chat.text.Length > 0)
                _chat.text += "\n";
            // Rich-text color tags mark the sender: cyan when the id equals the user's own ID,
            // yellow otherwise.
            _chat.text += id == DataStorage.UserInfo.ID ? "<color=cyan>" : "<color=yellow>";
            _chat.text += data.GetKey("nick", string.Empty) + "</color> (" + UnixTimeStamp.GetDottedTime(data.GetLong("time",0)) +"): "+ data.GetKey("msg", string.Empty);
            // 0 is the bottom of the scroll range, so the newest line stays visible.
            _scroller.verticalNormalizedPosition = 0.0f;
        }
    }

    public void OnEditBox(string m)
    {
        var s = _edit.text;
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        // Double quotes become single quotes before the text is encoded as a JSON string through
        // JSONNode.
        s = s.Replace('"', '\'');

        var d = DateTimeOffset.UtcNow;
        // The braces are doubled because this is a string.Format pattern. The time is UTC Unix
        // seconds, which Update formats back with GetDottedTime.
        Server.Chat.Push(string.Format("{{\"nick\":{0}, \"msg\":{1}, \"time\":{2}, \"id\":{3}}}", 
                                      ((JSONNode)DataStorage.UserInfo.Name).ToString(), ((JSONNode)s).ToString(), d.ToUnixTimeSeconds(),DataStorage.UserInfo.ID));
        _edit.text = string.Empty;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close")
        {
            Server.Chat.Disconnect();
        }

        base.OnBtnClick(btn);
    }
}
