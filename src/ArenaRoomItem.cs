using UnityEngine;
using UnityEngine.UI;
using utils;

/// <summary>
/// One room of the arena lobby: its id and how many of its 10 places are taken.
/// </summary>
internal class ArenaRoomItem : MonoBehaviour
{
    public int RoomId { get; private set; }

    public void Setup(JSONNode room)
    {
        RoomId = room.GetInt("ID");
        Helper.GetChild<Text>(gameObject, "txt_count").text = room.GetInt("Count") + "/10";
    }
}
