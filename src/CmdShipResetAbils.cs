/*
 * Resets a ship's talents on the client. It restores the talent pool, zeroes the four upgradable
 * stats, removes the ship's crew, and charges a per-level Real fee before calling the base DoIt
 * and reporting it.
 */
using System;
using UnityEngine;
using utils;

class CmdShipResetAbils : NetCommand
{
    readonly UserData.UserShip _ship;

    public CmdShipResetAbils(UserData.UserShip ship)
    {
        _ship = ship;
    }

    public override string GetUrl()
    {
        return "port/reset/" + _ship.ID;
    }

    public override void DoIt()
    {
        // The pool is three talents per level above one, so level 4 gives 9.
        _ship.Talents = 3 * (_ship.Level - 1);
        _ship.Capacity = 0;
        _ship.Support = 0;
        _ship.RepairBonus = 0;
        _ship.Hold = 0;
        // Of this ship's crew, keeps only what is not Support and whose unit is a hero.
        DataStorage.UserCrew.Crew.RemoveAll(x => x.UserShip == _ship.ID && (x.Type == StaticData.CrewType.Support || 
                DataStorage.Units[DataStorage.UserUnits.Units.Find(y => y.ID == x.CrewID).Unit].UnitType != StaticData.UnitType.Hero));
        //pay for talents reset
        int reset = DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (_ship.Level - 1);
        // A level 1 ship gets 0 talents back and pays 0.
        DataStorage.UserRes.Real -= reset;
        base.DoIt();
        GoogleAnalytics.Client.SendEventHit("expense", "ship_reset", string.Empty, reset);
    }

}
