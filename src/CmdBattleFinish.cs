using System;
using utils;

/// <summary>
/// Reports the end of a battle. The server knows the result from the kills reported during the
/// battle and answers with the rewards and the changed user data, which go to onResult.
/// </summary>
internal class CmdBattleFinish : NetCommand
{
    private readonly string _mode;
    private readonly Action<JSONNode> _onResult;

    public CmdBattleFinish(string mode, Action<JSONNode> onResult)
    {
        _mode = mode;
        _onResult = onResult;
    }

    public override string GetUrl()
    {
        return _mode + "/finish";
    }

    public override void OnComplete(JSONNode answer)
    {
        base.OnComplete(answer);
        _onResult(answer);
    }
}
