/*
 * Applies an inventory enlargement on the client and then calls the base DoIt. It charges Real
 * currency at a price that doubles with each enlargement already bought, then grows capacity by
 * one step.
 */
using UnityEngine;

internal class CmdEnlargeInventory : NetCommand
{
    public CmdEnlargeInventory() { }

    public override string GetUrl()
    {
        return "equip/enlarge";
    }

    public override void DoIt()
    {
        //increase inventory
        int increaseStep = Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
        //number of steps gone
        int steps = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / increaseStep;
        //price is according to steps
        int priceSteps = 1 << steps;
        //got price
        int cost = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * priceSteps;
        // The price comes from the capacity before it grows on the next line. E.g. with start 20,
        // step 10 and inventory 40: steps is 2, the multiplier is 4, so the cost is four times the
        // base price.
        DataStorage.UserRes.Real -= cost;
        DataStorage.UserRes.Inventory += increaseStep;
        base.DoIt();
        GoogleAnalytics.Client.SendEventHit("expense", "inventory", string.Empty, cost);
        

    }
}
