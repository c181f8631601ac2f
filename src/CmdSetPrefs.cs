/*
 * Sends a named integer preference to the server path and stores it locally through
 * DataStorage.SetUserPrefs before calling the base DoIt.
 */
using UnityEngine;

internal class CmdSetPrefs : NetCommand
{
    readonly string _name = null;
    readonly int _val = 0;

    public CmdSetPrefs(string n, int val)
    {
        _name = n;
        _val = val;
    }

    public override string GetUrl()
    {
        return "user/prefs/"+_name+"/"+_val;
    }

    public override void DoIt()
    {
        DataStorage.SetUserPrefs(_name, _val);
        base.DoIt();
    }
}
