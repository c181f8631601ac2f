/*
 * Shows the three daily event entries daily0..daily2 and refreshes each by its index on every
 * show. Clicking one stores that slot's adventure id with First stars and opens the adventure info
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class ChoiceEvent : GuiScreen
{
    readonly DailyItem[] _dailics = new DailyItem[3];

    public ChoiceEvent()
    {
        IsOver = true;
    }

    protected override void OnStart()
    {
        base.OnStart();
        for (int i = 0; i < 3; i++)
        {
            _dailics[i] = this.GetChild<DailyItem>("daily" + i);
        }
    }

    private void SetupDaily()
    {
        for (int i = 0; i < 3; i++)
        {
            _dailics[i].Setup(i);
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
        SetupDaily();
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name.StartsWith("daily"))
        {
            // The slot index comes from the button name through Helper.Parse, and
            // UserDailycs.GetId maps it to the adventure id.
            var idx = Helper.Parse(btn.name);
            BattleScreensManager.AdventureId = DataStorage.UserDailycs.GetId(idx);
            BattleScreensManager.AdventureStars = StaticData.AdvStars.First;
            _manager.SwitchScreen("adv_info");
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
