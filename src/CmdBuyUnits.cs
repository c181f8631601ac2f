using System;
using utils;

/// <summary>
/// Hires a unit in the inn for gold or, when real, for crystals. The server answers with the new
/// unit and its hero abilities, as for the first hero in ChoiseHero.
/// </summary>
internal class CmdBuyUnits : NetCommand
{
    private readonly StaticData.UnitModel _model;
    private readonly bool _real;
    private readonly Action<StaticData.UnitModel> _onComplete;

    public CmdBuyUnits(int unit, bool real, Action<StaticData.UnitModel> onComplete)
    {
        _model = DataStorage.Units[unit];
        _real = real;
        _onComplete = onComplete;
    }

    public override string GetUrl()
    {
        return "inn/buy/" + _model.ID + (_real ? "/2" : "/1");
    }

    public override void DoIt()
    {
        Pay(1);
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        DataStorage.UserUnits.Units.Add(UserData.UserUnit.FromJson(answer["Unit"]));
        var abs = answer.GetArray("HeroAbilities");
        for (int i = 0; i < abs.Count; i++)
            DataStorage.UserHeroAbilities.HeroAbilities.Add(UserData.HeroAbility.FromJson(abs[i]));
        base.OnComplete(answer);
        _onComplete(_model);
    }

    public override void Undo()
    {
        Pay(-1);
        base.Undo();
    }

    private void Pay(int sign)
    {
        if (_real)
            DataStorage.UserRes.Real -= sign*_model.PriceCrystals;
        else
            DataStorage.UserRes.Gold -= sign*_model.PriceGold;
    }
}
