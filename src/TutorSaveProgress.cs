/// <summary>
/// Saves the name of the next tutorial action as the player's progress, locally and through
/// CmdTutorialSetStep.
/// </summary>
internal class TutorSaveProgress : TutorAction
{
	public TutorSaveProgress(utils.JSONNode node)
	{
	}

	public override void DoStart()
	{
		base.DoStart();
		string nextAction = Tutorial.Instance.GetNextAction();
		if (string.IsNullOrEmpty(nextAction))
		{
			// "-" is stored when no action follows.
			nextAction = "-";
		}
		DataStorage.UserInfo.Tutor = nextAction;
		new CmdTutorialSetStep(nextAction).DoIt();
	}
}
