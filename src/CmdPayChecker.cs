/*
 * Builds a Google payment check path from the SKU and token, inserted without escaping, and sets
 * NeedLock.
 */
using UnityEngine;

internal class CmdPayChecker : NetCommand
{
    private string _sku;
    private string _token;

    public CmdPayChecker(string sku, string token)
    {
        _sku = sku;
        _token = token;
        NeedLock = true;
    }

    public override string GetUrl()
    {
        return "pay/google/"+_sku+"/"+_token;
    }
}
