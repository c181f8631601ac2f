using utils;

/// <summary>
/// Buys count ship tool boxes of one size (1 small, 2 medium, anything else big) for gold.
/// Purchases of a size are capped per period; the server answers with the boxes and the period's
/// end timer.
/// </summary>
internal class CmdBuyToolBox : NetCommand
{
    private readonly int _flask;
    private readonly int _count;
    private readonly int _price;

    public CmdBuyToolBox(int flask, int count)
    {
        _flask = flask;
        _count = count;
        _price = DataStorage.GetConstant("Tools" + UserData.UserPotions.SizeName(flask) + "Price", 1);
    }

    public override string GetUrl()
    {
        return "port/tools/buy/" + _flask + "/" + _count;
    }

    public override void DoIt()
    {
        Add(_count);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        if (answer["UserTools"] != null)
            DataStorage.UserTools.Update(answer["UserTools"]);
        base.OnComplete(answer);
    }

    public override void Undo()
    {
        Add(-_count);
        base.Undo();
    }

    /// <summary>
    /// Adds the boxes to the held and bought counts and pays for them; a negative count takes them
    /// back and refunds.
    /// </summary>
    private void Add(int count)
    {
        DataStorage.UserTools.AddBought(_flask, count);
        DataStorage.UserRes.Gold -= count*_price;
    }
}
