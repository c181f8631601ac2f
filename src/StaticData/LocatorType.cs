/*
 * Locator kinds; None, 0, is the only value defined here.
 */
namespace StaticData
{
	public enum LocatorType
	{
		None
	}
}
