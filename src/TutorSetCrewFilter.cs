/// <summary>
/// Applies a crew filter to the "map_ship" screen, but only when that screen exists and is visible.
/// </summary>
internal class TutorSetCrewFilter : TutorAction
{
	private int _filter;

	public TutorSetCrewFilter(utils.JSONNode node)
	{
		_filter = node.GetInt("Filter", 0);
	}

	public override void DoStart()
	{
		base.DoStart();
		Ship ship = Tutorial.Instance.UI.GetScreen("map_ship") as Ship;
		if (ship != null && ship.Visible)
		{
			ship.SetFilter(_filter);
		}
	}
}
