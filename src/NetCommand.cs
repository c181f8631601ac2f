using System.Collections;
using utils;

/// <summary>
/// A server command. DoIt applies the change locally and queues the command; CommandsQueue sends
/// the commands one at a time. A failed command, and every command dropped after it, undoes its
/// local change.
/// </summary>
internal abstract class NetCommand
{
    public bool IsComplete { get; private set; }
    public bool IsFailed { get; private set; }

    /// <summary>
    /// Shows the "waiting" screen while the command is on the server.
    /// </summary>
    protected bool NeedLock;

    public abstract string GetUrl();

    public virtual void DoIt()
    {
        CommandsQueue.AddCommand(this);
    }

    public void SendRequest()
    {
        if (NeedLock)
            Net.MonoObject.StartCoroutine(Lock());
        Net.Request(GetUrl(), OnComplete, string.Empty, () =>
        {
            Unlock();
            IsFailed = true;
            Undo();
        });
    }

    public virtual void OnComplete(JSONNode answer)
    {
        Unlock();
        IsComplete = true;
    }

    public virtual void Undo()
    {
    }

    public virtual void OnError(string error)
    {
        Undo();
    }

    /// <summary>
    /// Opens the "waiting" screen a frame later, once the caller has closed or switched its own screen,
    /// unless the answer came first.
    /// </summary>
    private IEnumerator Lock()
    {
        yield return null;
        if (!IsComplete && !IsFailed)
            ScreenManager.Instance.SwitchScreen("waiting server");
    }

    private void Unlock()
    {
        var screen = NeedLock ? ScreenManager.Instance.GetCurScreen() : null;
        if (screen != null && screen.name == "waiting")
            ScreenManager.Instance.MoveScreenBack();
    }
}
