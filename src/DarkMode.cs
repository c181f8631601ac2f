/// <summary>
/// Whether the talking head darkens the screen behind it.
/// </summary>
public enum DarkMode
{
	None,
	FullScreen
}
