/*
 * Sends a rename request and writes the new name into the stored user info before calling the base
 * DoIt.
 */
using UnityEngine;

internal class CmdPlayerSetName : NetCommand
{
    readonly string _name = null;

    public CmdPlayerSetName(string n)
    {
        _name = n;
    }

    public override string GetUrl()
    {
        // Escaping keeps spaces or slashes in the name inside one path segment.
        return "user/setname/" + WWW.EscapeURL(_name);
    }

    public override void DoIt()
    {
        DataStorage.UserInfo.Name = _name;
        base.DoIt();
    }
}
