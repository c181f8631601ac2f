/*
 * Shot kinds; Direct is the only value, so also the default.
 */
namespace StaticData
{
	public enum ShotType
	{
		Direct
	}
}
