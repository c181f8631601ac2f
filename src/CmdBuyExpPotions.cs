using utils;

/// <summary>
/// Buys count experience potions of one size (1 small, 2 medium, anything else big) for crystals.
/// Purchases of a size are capped per period; the server answers with the potions and the
/// period's end timer.
/// </summary>
internal class CmdBuyExpPotions : NetCommand
{
    private readonly int _flask;
    private readonly int _count;
    private readonly int _price;

    public CmdBuyExpPotions(int flask, int count)
    {
        _flask = flask;
        _count = count;
        _price = DataStorage.GetConstant("Potions" + UserData.UserPotions.SizeName(flask) + "Price", 1);
    }

    public override string GetUrl()
    {
        return "voodoo/buy/" + _flask + "/" + _count;
    }

    public override void DoIt()
    {
        Add(_count);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        if (answer["UserPotions"] != null)
            DataStorage.UserPotions.Update(answer["UserPotions"]);
        base.OnComplete(answer);
    }

    public override void Undo()
    {
        Add(-_count);
        base.Undo();
    }

    /// <summary>
    /// Adds the potions to the held and bought counts and pays for them; a negative count takes
    /// them back and refunds.
    /// </summary>
    private void Add(int count)
    {
        DataStorage.UserPotions.AddBought(_flask, count);
        DataStorage.UserRes.Real -= count*_price;
    }
}
