/*
 * Room-list screen: OnShow hides the three item slots and pushes a list request to the server.
 * Update polls the server each frame. When a reply arrives that has no non-empty Auth key, Update
 * shows and fills one slot per returned room. Clicking a slot switches to a battle-room screen,
 * passing that slot's RoomId in the screen name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using utils;

class ChoiceRoom : GuiScreen
{
    private List<ArenaRoomItem> _rooms = new System.Collections.Generic.List<ArenaRoomItem>();

    public ChoiceRoom()
    {
        IsOver = true;
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name.StartsWith("item"))
        {
            // The slot index is one less than the number Helper.Parse returns for the button name.
            // OnStart adds item1, item2 and item3 at indices 0, 1 and 2.
            int i = Helper.Parse(btn.name) - 1;
            Visible = false;
            _manager.SwitchScreen("battle_room  " + _rooms[i].RoomId);
        }
        else base.OnBtnClick(btn);
    }

    protected override void OnStart()
    {
        base.OnStart();
        _rooms.Add(this.GetChild<ArenaRoomItem>("item1"));
        _rooms.Add(this.GetChild<ArenaRoomItem>("item2"));
        _rooms.Add(this.GetChild<ArenaRoomItem>("item3"));
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        Server.Instance.Push("{\"List\":true}");
        foreach (var room in _rooms)
        {
            room.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        Server.Instance.DoUpdate();
        if (Server.Instance.HaveData)
        {
            JSONNode answ = Server.Instance.GetData();
            // A reply carrying a non-empty Auth value is consumed without touching the slots.
            if (!string.IsNullOrEmpty(answ.GetKey("Auth", string.Empty)))
            {
                return;
            }
            JSONArray roomsAnsw = answ.GetArray("Rooms");
            // The loop stops at the shorter of the reply and the slot list. For example, five
            // rooms fill all three slots, while one room leaves the other two hidden from OnShow.
            for (int i = 0; i < roomsAnsw.Count && i < _rooms.Count; i++)
            {
                _rooms[i].gameObject.SetActive(true);
                _rooms[i].Setup(roomsAnsw[i]);
            }
        }
    }
}
