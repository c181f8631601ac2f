/// <summary>
/// Shows the player-name screen and fills in the game-service name when connected. The step
/// finishes once the screen holds a non-empty name, which is then sent with CmdPlayerSetName.
/// </summary>
internal class TutorPlayerName : TutorAction
{
	private PlayerName _view;

	private bool _finished;

	public TutorPlayerName(utils.JSONNode node)
	{
	}

	public override bool IsFinished()
	{
		return _finished;
	}

	public override void DoStart()
	{
		base.DoStart();
		Tutorial.Instance.UI.SwitchScreen("player_name", null, null);
		_view = Tutorial.Instance.UI.GetScreen("player_name") as PlayerName;
		if (_view != null && SA_Singleton<UM_GameServiceManager>.HasInstance && SA_Singleton<UM_GameServiceManager>.Instance.IsConnected)
		{
			_view.SetPlayerName(SA_Singleton<UM_GameServiceManager>.Instance.Player.Name);
		}
	}

	public override void DoUpdate()
	{
		base.DoUpdate();
		// Polled every frame; the step waits until the screen returns a non-empty name.
		if (!string.IsNullOrEmpty(_view.GetPlayerName()))
		{
			_finished = true;
			string name = _view.GetPlayerName();
			new CmdPlayerSetName(name).DoIt();
			Tutorial.Instance.UI.MoveScreenBack();
		}
	}
}
