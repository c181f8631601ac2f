/*
 * Switches to the island screen. While the current action is "WaitRecruit" it enables camera
 * dragging and finishes only when the player has more than two units.
 */
using UserData;

internal class TutorShowIsland : TutorAction
{
	public TutorShowIsland(utils.JSONNode node)
	{
	}

	public override void DoStart()
	{
		base.DoStart();
		Tutorial.Instance.UI.SwitchScreen("island", null, null);
	}

	public override bool IsFinished()
	{
		if (Tutorial.Instance.GetCuAction() == "WaitRecruit")
		{
			UnityEngine.Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
			return DataStorage.UserUnits.Units.Count > 2;
		}
		return true;
	}
}
