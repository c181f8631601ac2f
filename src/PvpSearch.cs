/// <summary>
/// GuiScreen subclass that only sets IsOver in its constructor.
/// </summary>
internal class PvpSearch : GuiScreen
{
    public PvpSearch()
    {
        IsOver = true;
    }
}
