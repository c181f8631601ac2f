/*
 * Reward kinds read by adventure rewards and objectives, falling back to None.
 */
namespace StaticData
{
	public enum RewardType
	{
		None,
		Wood,
		Stone,
		Gold,
		Real,
		Exp,
		Equip
	}
}
