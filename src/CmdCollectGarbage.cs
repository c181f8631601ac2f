using utils;

/// <summary>
/// Collects a find on the island: it disappears and its reward is added. The server answers with
/// the resources as they are after its warehouse limits.
/// </summary>
internal class CmdCollectGarbage : NetCommand
{
    private readonly UserData.UserGarbage _garbage;

    public CmdCollectGarbage(UserData.UserGarbage garbage)
    {
        _garbage = garbage;
    }

    public override string GetUrl()
    {
        return "garbage/collect/" + _garbage.Place;
    }

    public override void DoIt()
    {
        DataStorage.UserGarbages.Garbages.Remove(_garbage);
        Add(_garbage.Value);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        if (answer["UserRes"] != null)
            DataStorage.UserRes.Update(answer["UserRes"]);
        base.OnComplete(answer);
    }

    public override void Undo()
    {
        DataStorage.UserGarbages.Garbages.Add(_garbage);
        Add(-_garbage.Value);
        base.Undo();
    }

    /// <summary>
    /// Resource rewards are added here; experience and equipment come only from the server.
    /// </summary>
    private void Add(int value)
    {
        var res = DataStorage.UserRes;
        switch (_garbage.Type)
        {
            case StaticData.RewardType.Wood:
                res.Wood += value;
                break;
            case StaticData.RewardType.Stone:
                res.Stone += value;
                break;
            case StaticData.RewardType.Gold:
                res.Gold += value;
                break;
            case StaticData.RewardType.Real:
                res.Real += value;
                break;
        }
    }
}
