/// <summary>
/// Points the spoken-head arrow at the first of result slots crew0 to crew7 whose unit is a
/// cadaver.
/// </summary>
internal class TutorShowCadaver : TutorSpokenHead
{
	public TutorShowCadaver(utils.JSONNode node)
		: base(node)
	{
	}

	public override void DoStart()
	{
		_arrow = string.Empty;
		GuiScreen screen = Tutorial.Instance.UI.GetScreen("result");
		if (screen != null)
		{
			for (int i = 0; i < 8; i++)
			{
				CrewResultItem child = screen.GetChild<CrewResultItem>("crew" + i);
				if (child.Unit.Cadaver)
				{
					_arrow = child.name;
					// Slot 3 gets its arrow from below; all other slots get it from above.
					_arrowSide = (i != 3) ? ArrowSide.Top : ArrowSide.Bottom;
					break;
				}
			}
		}
		// Called last so the base start sees the chosen arrow, which stays empty if no cadaver was
		// found.
		base.DoStart();
	}
}
