/*
 * Repairs a ship on the client: it charges the caller-supplied price in Real, sets the ship's
 * timer to 0, calls the base DoIt, then reports the expense to analytics.
 */
using UnityEngine;
using utils;

internal class CmdShipRepair : NetCommand
{
    readonly UserData.UserShip _ship;
    readonly int _price;

    public CmdShipRepair(UserData.UserShip ship, int price)
    {
        _ship = ship;
        _price = price;
    }

    public override string GetUrl()
    {
        return "port/repair/" + _ship.ID;
    }

    public override void DoIt()
    {
        DataStorage.UserRes.Real -= _price;
        _ship.Timer = 0;
        base.DoIt();
        GoogleAnalytics.Client.SendEventHit("expense", "ship_repair", string.Empty, _price);
    }
}
