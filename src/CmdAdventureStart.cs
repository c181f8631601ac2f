using utils;

/// <summary>
/// Starts an adventure battle with a ship at the star tier in BattleScreensManager.AdventureStars.
/// The battle scene loads once the server has accepted the start.
/// </summary>
internal class CmdAdventureStart : NetCommand
{
    private readonly UserData.UserShip _ship;
    private readonly int _adventure;

    public CmdAdventureStart(UserData.UserShip ship, int adventure)
    {
        _ship = ship;
        _adventure = adventure;
    }

    public override string GetUrl()
    {
        // The star tier goes as its number.
        return "adventure/start/" + _adventure + "/" + _ship.ID + "/" + (int) BattleScreensManager.AdventureStars;
    }

    public override void DoIt()
    {
        // The battle scene reads these: an adventure, so no PvP opponent and no arena team.
        BattleScreensManager.UserShip = DataStorage.UserShips.Ships.IndexOf(_ship);
        BattleScreensManager.AdventureId = _adventure;
        BattleScreensManager.PvpCrew = null;
        BattleScreensManager.Arena = null;
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        base.OnComplete(answer);
        ScreenManager.Instance.SwitchScreen("loading Battle");
    }
}
