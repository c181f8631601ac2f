/*
 * Name-entry dialog. A button press reads the input, turns quotes into apostrophes and spaces into
 * underscores, and stores the result for GetPlayerName. SetPlayerName cleans a name the same way
 * before showing it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class PlayerName : GuiScreen
{
    private string _name;

    public PlayerName()
    {
        IsOver = true;
    }

    override public void OnBtnClick(Button btn)
    {
        _name = GetChild<InputField>("edit_box").text;
        _name = _name.Replace("\"", "'");
        _name = _name.Replace(' ', '_');

        base.OnBtnClick(btn);
    }

    public string GetPlayerName()
    {
        return _name;
    }

    public void SetPlayerName(string n)
    {
        n = n.Replace("\"", "'");
        n = n.Replace(' ', '_');
        GetChild<InputField>("edit_box").text = n;
    }
}
