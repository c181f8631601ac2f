/// <summary>
/// Hires one more worker for the crystal price WorkerWindow shows.
/// </summary>
internal class CmdBuyWorker : NetCommand
{
    private readonly int _price;

    public CmdBuyWorker(int price)
    {
        _price = price;
    }

    public override string GetUrl()
    {
        return "user/workers/buy";
    }

    public override void DoIt()
    {
        DataStorage.UserRes.Real -= _price;
        DataStorage.UserRes.Workers++;
        base.DoIt();
    }

    public override void Undo()
    {
        DataStorage.UserRes.Real += _price;
        DataStorage.UserRes.Workers--;
        base.Undo();
    }
}
