using System;
using System.Collections.Generic;
using utils;

/// <summary>
/// Switches the game language (a two-letter code). The answer is the new localization, as at
/// start-up; every screen then reloads its texts and onDone runs.
/// </summary>
internal class CmdChangeLang : NetCommand
{
    private readonly string _lang;
    private readonly Action _onDone;
    private string _oldLang;

    public CmdChangeLang(string lang, Action onDone)
    {
        _lang = lang;
        _onDone = onDone;
    }

    public override string GetUrl()
    {
        return "lang/" + _lang;
    }

    public override void DoIt()
    {
        _oldLang = Options.Instance.Lang;
        Options.Instance.Lang = _lang;
        base.DoIt();
    }

    public override void OnComplete(JSONNode answer)
    {
        base.OnComplete(answer);
        DataStorage.Localization = new StaticData.Localization {Lang = answer.GetKey("Lang"), Data = new Dictionary<string, string>()};
        foreach (var item in answer["Data"].PairChilds)
            DataStorage.Localization.Data.Add(item.Key, item.Value);
        ScreenManager.Instance.OnLangChanged();
        _onDone();
    }

    public override void Undo()
    {
        Options.Instance.Lang = _oldLang;
        base.Undo();
    }
}
