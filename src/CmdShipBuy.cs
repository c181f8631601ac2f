/*
 * Requests a ship purchase paid in Real or Gold. When the server answers, it builds the ship from
 * the JSON, deducts the model's matching cost, adds the ship to the owned list, then runs the base
 * completion and the optional callback.
 */
using System;
using utils;

internal class CmdShipBuy : NetCommand
{
    readonly int _ship;
    readonly bool _real;
    readonly int _name;
    private readonly Action<UserData.UserShip> _onComplete;

    public CmdShipBuy(int ship, bool real, int name, Action<UserData.UserShip> onComplete)
    {
        _ship = ship;
        _real = real;
        _name = name;
        NeedLock = true;
        _onComplete = onComplete;
    }

    public override string GetUrl()
    {
        // Currency code 2 means Real and 1 means Gold; e.g. ship 5 for Real with name 3 gives
        // port/buy/5/2/3.
        return "port/buy/" + _ship + (_real ? "/2" : "/1") + "/" + _name;
    }

    public override void OnComplete(JSONNode answer)
    {
        var us = UserData.UserShip.FromJson(answer["UserShip"]);
        // Cost is looked up by the ship id in the answer.
        StaticData.ShipModel sh = DataStorage.Ships[us.Ship];
        if (_real)
        {
            DataStorage.UserRes.Real -= sh.RealCost;
        }
        else
        {
            DataStorage.UserRes.Gold -= sh.GoldCost;
        }
        DataStorage.UserShips.Ships.Add(us);
        base.OnComplete(answer);
        if (_onComplete != null) _onComplete(us);
        // Only Real spending is reported.
        if (_real)
            GoogleAnalytics.Client.SendEventHit("expense", "ship_buy", string.Empty, sh.RealCost);
    }
}
