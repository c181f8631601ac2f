/// <summary>
/// Server choices; Test is the only value, so also the default.
/// </summary>
public enum ServerType
{
	Test
}
