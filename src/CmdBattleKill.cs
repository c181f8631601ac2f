using utils;

/// <summary>
/// Reports the death of a crew unit of either side. The battle can end only when the server has
/// taken every death, so the unit counts as dead on the server once the answer arrives.
/// </summary>
internal class CmdBattleKill : NetCommand
{
    private readonly string _mode;
    private readonly UnitController _unit;

    public CmdBattleKill(string mode, UnitController unit)
    {
        _mode = mode;
        _unit = unit;
    }

    public override string GetUrl()
    {
        // Crew ids of the two sides come from different tables, so the side is sent too.
        return _mode + "/kill/" + (_unit.Team == Team.PLayer ? "own/" : "enemy/") + _unit.CrewId;
    }

    public override void OnComplete(JSONNode answer)
    {
        base.OnComplete(answer);
        _unit.IsServerDead = true;
    }
}
