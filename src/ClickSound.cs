/// <summary>
/// The click a button plays: the value minus one indexes the manager's AudioSources.
/// </summary>
public enum ClickSound
{
	None,
	Simple
}
