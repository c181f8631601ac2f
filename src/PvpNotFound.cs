/// <summary>
/// GuiScreen subclass that only sets IsOver in its constructor.
/// </summary>
internal class PvpNotFound : GuiScreen
{
    public PvpNotFound()
    {
        IsOver = true;
    }
}
