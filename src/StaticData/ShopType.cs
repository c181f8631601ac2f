/*
 * Shop kinds; None is 0, the default of unset fields.
 */
namespace StaticData
{
	public enum ShopType
	{
		None,
		MainHeroes,
		InnSoldiers
	}
}
