using utils;

/// <summary>
/// Buys one item of equipment into the inventory. The item's inventory id comes from the server.
/// </summary>
internal class CmdBuyEquip : NetCommand
{
    private readonly EquipModel _equip;

    public CmdBuyEquip(EquipModel equip)
    {
        _equip = equip;
    }

    public override string GetUrl()
    {
        return "equip/buy/" + _equip.ID;
    }

    public override void DoIt()
    {
        Pay(1);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        DataStorage.UserInventory.Inventory.Add(UserData.UserEquip.FromJson(answer["UserEquip"]));
        base.OnComplete(answer);
    }

    public override void Undo()
    {
        Pay(-1);
        base.Undo();
    }

    /// <summary>
    /// Only the first positive cost, in the order wood, stone, gold, real, is paid: the one
    /// ShopWindow checks. A sign of -1 pays it back.
    /// </summary>
    private void Pay(int sign)
    {
        if (_equip.WoodCost > 0)
            DataStorage.UserRes.Wood -= sign*_equip.WoodCost;
        else if (_equip.StoneCost > 0)
            DataStorage.UserRes.Stone -= sign*_equip.StoneCost;
        else if (_equip.GoldCost > 0)
            DataStorage.UserRes.Gold -= sign*_equip.GoldCost;
        else
            DataStorage.UserRes.Real -= sign*_equip.RealCost;
    }
}
