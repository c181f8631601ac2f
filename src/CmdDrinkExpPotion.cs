using System;
using utils;

/// <summary>
/// Gives a unit one experience potion (size 1 small, 2 medium, anything else big). The server
/// answers with the unit, which may have reached a new level; onDone then runs.
/// </summary>
internal class CmdDrinkExpPotion : NetCommand
{
    private readonly UserData.UserUnit _unit;
    private readonly int _size;
    private readonly Action _onDone;
    private readonly int _exp;

    public CmdDrinkExpPotion(UserData.UserUnit unit, int size, Action onDone)
    {
        _unit = unit;
        _size = size;
        _onDone = onDone;
        _exp = DataStorage.GetConstant("Potions" + UserData.UserPotions.SizeName(size) + "Exp", 0);
    }

    public override string GetUrl()
    {
        return "voodoo/drink/" + _unit.ID + "/" + _size;
    }

    public override void DoIt()
    {
        Drink(1);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        _unit.Update(answer["UserUnit"]);
        base.OnComplete(answer);
        _onDone();
    }

    public override void Undo()
    {
        Drink(-1);
        base.Undo();
    }

    /// <summary>
    /// Takes a potion and adds its experience; -1 gives the potion back.
    /// </summary>
    private void Drink(int count)
    {
        if (_size == 1)
            DataStorage.UserPotions.SmallCount -= count;
        else if (_size == 2)
            DataStorage.UserPotions.MediumCount -= count;
        else
            DataStorage.UserPotions.BigCount -= count;
        _unit.Exp += count*_exp;
    }
}
