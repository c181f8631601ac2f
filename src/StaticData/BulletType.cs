/*
 * Bullet kinds in static data; None is 0, the unset default.
 */
namespace StaticData
{
	public enum BulletType
	{
		None,
		Bullet,
		Self
	}
}
