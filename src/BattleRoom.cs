/*
 * Runs the lobby of one arena room: it shows five hero slots per team and a chat box, and turns
 * server messages into slot changes until a battle starts. OnShow takes the room id from the show
 * parameter, locks and empties every slot, and sends a Set request for that room. Update then
 * reads at most one server message per frame and applies its parts in a fixed order: Places, ID,
 * Place, Chat, Change and Scene. Button clicks and chat input send hand-built JSON requests for
 * the same room. When a message carries a Scene, the heroes in the slots are packed into
 * BattleScreensManager.Arena and the loading screen is opened.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using utils;

// ReSharper disable once CheckNamespace
internal class BattleRoom : GuiScreen
{
    private int _roomId;
    private Text _chat;
    private InputField _editMsg;
    /// <summary>
    /// After OnStart each list holds five slot widgets. Index k in _team0 stands for server place
    /// 2k+1, and index k in _team1 for place 2k+2.
    /// </summary>
    readonly List<ArenaCapItem> _team0 = new List<ArenaCapItem>();
    readonly List<ArenaCapItem> _team1 = new List<ArenaCapItem>();

    public BattleRoom()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();

        // The slot placed in the layout is entry 0. The loop clones it for i = 1..4, so each team
        // ends with five entries, which CleanupItems and the place arithmetic rely on.
        _team0.Add(this.GetChild<ArenaCapItem>("btn_team0"));
        _team1.Add(this.GetChild<ArenaCapItem>("btn_team1"));
        for (int i = 0; i < 5; i++)
        {
            if (i > 0)
            {
                _team0.Add(Helper.Clone<ArenaCapItem>(_team0[0].gameObject));
                _team1.Add(Helper.Clone<ArenaCapItem>(_team1[0].gameObject));
            }
        }
        _chat = this.GetChild<Text>("txt_chat");
        _editMsg = this.GetChild<InputField>("edit_box_insert");
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        _roomId = _showParam;

        // Slots are locked and the chat is cleared before the Set request, so nothing from an
        // earlier room is shown while the reply is pending.
        CleanupItems(true);
        _chat.text = string.Empty;

        Server.Instance.Push("{\"Set\":" + _roomId + "}");
    }

    private void CleanupItems(bool locked)
    {
        for (int i = 0; i < 5; i++)
        {
            _team0[i].Setup(null,locked);
            _team1[i].Setup(null, locked);
        }
    }

    /// <summary>
    /// Several of the sections below can arrive in one message. Each is applied only when its key
    /// is present.
    /// </summary>
    private void Update()
    {
        Server.Instance.DoUpdate();
        if (Server.Instance.HaveData)
        {
            var data = Server.Instance.GetData();

            var places = data["Places"];
            if (places != null)
            {
                CleanupItems(false);
                var arr = data.GetArray("Places");
                for (int i = 0; i < arr.Count; i++)
                {
                    // Places are 1-based and alternate between the teams. Place 1 becomes 0, which
                    // is even, so it goes to team0[0]. Place 4 becomes 3, which is odd, so it goes
                    // to team1[1].
                    var place = arr[i].GetInt("Place", 0) - 1;
                    if (place % 2 == 0)
                    {
                        _team0[place/2].Setup(arr[i], false); 
                    }
                    else
                    {
                        _team1[place/2].Setup(arr[i], false);
                    }
                }
            }

            // A message without an ID keeps the current room id.
            _roomId = data.GetInt("ID", _roomId);

            var place1 = data["Place"];
            if (place1 != null)
            {
                var place = place1.GetInt("Place", 0) - 1;
                if (place % 2 == 0)
                {
                    _team0[place / 2].Setup(place1, false);
                }
                else
                {
                    _team1[place / 2].Setup(place1, false);
                }
            }

            var msg = data["Chat"];
            if (msg != null)
            {
                _chat.text += "\n" + msg.GetKey("Nick", string.Empty) + ": " + msg.GetKey("Msg", string.Empty);
            }

            var change = data["Change"];
            if (change != null)
            {
                // The hero is read from the From slot before that slot is cleared. If From equals
                // To, the hero is therefore put back into the same slot.
                var from = change.GetInt("From", 0)-1;
                JSONNode fromUnit;
                if (from % 2 == 0)
                {
                    fromUnit = _team0[from / 2].Hero;
                    _team0[from / 2].Setup(null, false);
                }
                else
                {
                    fromUnit = _team1[from / 2].Hero;
                    _team1[from / 2].Setup(null, false);
                }

                var to = change.GetInt("To", 0) - 1;
                if (to % 2 == 0)
                {
                    _team0[to / 2].Setup(fromUnit, false);
                }
                else
                {
                    _team1[to / 2].Setup(fromUnit, false);
                }
            }
            // A Scene value of 0 or more starts the battle.
            var sceneId = data.GetInt("Scene", -1);

            if (sceneId >= 0)
            {
                // The Start value is stored, then used as the server time delta and passed to
                // Helper.SetRandimize.
                BattleScreensManager.ArenaStartTimer = data.GetInt("Start", 0);

                UnixTimeStamp.SetServerDelta((uint)BattleScreensManager.ArenaStartTimer);
                Helper.SetRandimize(BattleScreensManager.ArenaStartTimer);
                // The arena JSON has two arrays, team0 and team1. Each holds the heroes of the
                // occupied slots in slot order, and empty slots are skipped.
                var arena = new JSONClass();
                var arr0 = new JSONArray();
                foreach (var arenaCapItem in _team0)
                {
                    if(arenaCapItem.Hero != null)
                        arr0.Add(arenaCapItem.Hero);
                }
                arena.Add("team0", arr0);

                var arr1 = new JSONArray();
                foreach (var arenaCapItem in _team1)
                {
                    if (arenaCapItem.Hero != null)
                        arr1.Add(arenaCapItem.Hero);
                }
                arena.Add("team1", arr1);

                BattleScreensManager.Arena = arena;

                _manager.SwitchScreen("loading Battle_arena2");
            }
        }
    }

    public void OnMessage(string msg)
    {
        var ch = _editMsg.text;
        if (!string.IsNullOrEmpty(ch))
        {
            // Casting to JSONNode and calling ToString writes the text as a JSON string value, so
            // it can be spliced into the hand-built message. The nick is written the same way.
            ch = ((JSONNode)ch).ToString();
            Server.Instance.Push("{\"Custom\":" + _roomId + ", \"Chat\":{\"User\":" + DataStorage.UserInfo.ID + 
                ",\"Nick\":" + ((JSONNode)DataStorage.UserInfo.Name).ToString() + ",\"Msg\":" + ch + "}}");
        } 
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_close")
        {
            // Leave is sent only when the room id is nonzero. The screen goes back either way.
            if (_roomId != 0)
            {
                Server.Instance.Push("{\"Leave\":" + _roomId + "}");
            }
            _manager.MoveScreenBack();
        }
        else if (btn.name == "team0" && _roomId != 0)
        {
            // Team numbers sent to the server are 1-based: the team0 button asks for Team 1 and
            // the team1 button for Team 2.
            Server.Instance.Push("{\"Team\":1,\"Room\":" + _roomId + "}");
        }
        else if (btn.name == "team1" && _roomId != 0)
        {
            Server.Instance.Push("{\"Team\":2,\"Room\":" + _roomId + "}");
        }
        else if (btn.name == "btn_start")
        {
            Server.Instance.Push("{\"Start\":" + _roomId + "}");
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
