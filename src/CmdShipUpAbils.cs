/*
 * Spends talents on ship stat upgrades. The path lists the upgrade codes joined by colons. DoIt
 * replays each code in order, raising one stat and deducting talents that grow with that stat's
 * current value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using utils;

class CmdShipUpAbils : NetCommand
{
    readonly List<int> _avatars;
    readonly UserData.UserShip _ship;

    public CmdShipUpAbils(UserData.UserShip ship, IList<int> avatars)
    {
        _ship = ship;
        // Copied, so later changes to the caller's list leave this command unchanged.
        _avatars = avatars.ToList();
    }

    public override string GetUrl()
    {
        string ava = string.Empty;
        // E.g. codes [1,1,3] give the segment 1:1:3.
        foreach (int i in _avatars)
        {
            if (ava.Length > 0)
                ava += ":";
            ava += i.ToString();
        }
        return "port/upgrade/" + _ship.ID + "/" + ava;
    }

    public override void DoIt()
    {
        foreach (var i in _avatars)
        {
            int cost;
            if (i == 1)
            {
                // The cost is 2 plus half the current value, rounded down. Three code-1 upgrades
                // from 0 cost 2, 2 and 3.
                cost = 2 + _ship.Capacity / 2;
                _ship.Capacity++;
            }
            else if (i == 2)
            {
                cost = 2 + _ship.Support / 2;
                _ship.Support++;
            }
            else if (i == 3)
            {
                cost = 2 + _ship.RepairBonus / 2;
                _ship.RepairBonus++;
            }
            else
            {
                cost = 2 + _ship.Hold / 2;
                _ship.Hold++;
            }
            _ship.Talents -= cost;
        }
        base.DoIt();
    }

}
