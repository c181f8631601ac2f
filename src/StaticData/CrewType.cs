/*
 * Crew slot kinds; AdventureCrewModel falls back to Unit, which is 0.
 */
namespace StaticData
{
	public enum CrewType
	{
		Unit,
		Support,
		Hero
	}
}
