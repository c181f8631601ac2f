/*
 * Mode-selection screen: OnStart finds the win-count text inside the arena and apvp buttons.
 * OnShow fills both from user stats through one localized format string and hides the arena
 * button. Clicking either button switches to another screen by name.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Экран с выбором режима
/// </summary>
class ChoicePvp : GuiScreen
{
    // Победы на арене
    private Text _arenaWins;
    // Победы на арене пвп
    private Text _apvpWins;

    public ChoicePvp()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        _arenaWins = Helper.GetChild<Text>(GetButton("arena").Obj.gameObject, "txt_pvp_win");
        _apvpWins = Helper.GetChild<Text>(GetButton("apvp").Obj.gameObject, "txt_pvp_win");
    }

    public override void OnShow()
    {
        base.OnShow();
        // Island camera dragging is switched off while this screen is shown, so the screen's input
        // does not move the camera.
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        _arenaWins.text = string.Format(Language.Get("battle_pvp_win"), DataStorage.UserStats.ArenaWins);
        _apvpWins.text = string.Format(Language.Get("battle_pvp_win"), DataStorage.UserStats.PvpaWins);
        GetButton("arena").Obj.gameObject.SetActive(false);
    }

    public override void OnBtnClick(Button btn)
    {
        // Clicks that match neither button fall through to the base handler.
        if (btn.name == "apvp")
        {
            _manager.SwitchScreen("choiсe_ship");
        }
        else if (btn.name == "arena")
        {
            _manager.SwitchScreen("choice_captain");
        }
        else base.OnBtnClick(btn);
    }
}
