/*
 * Telegraph shapes reported by IBattleAction.TelegraphType; None is 0, the default.
 */
namespace StaticData
{
	public enum TelegraphType
	{
		None,
		Circle,
		Line,
		Sector
	}
}
