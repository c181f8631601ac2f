/*
 * Grants fixed wood, stone, gold and real amounts from the step's JSON. Wood, stone and gold are
 * capped by the capacity of the player's warehouse at its current level. For example, 900 wood
 * plus a 300 reward with capacity 1000 gives 1000.
 */
using System.Linq;

using StaticData;
using UserData;

internal class TutorReward : TutorAction
{
	private int _wood;

	private int _stone;

	private int _gold;

	private int _real;

	public TutorReward(utils.JSONNode node)
	{
		_wood = node.GetInt("Wood", 0);
		_stone = node.GetInt("Stone", 0);
		_gold = node.GetInt("Gold", 0);
		_real = node.GetInt("Real", 0);
	}

	public override void DoStart()
	{
		base.DoStart();
		UserBuilding userBuilding = DataStorage.UserBuildings.Buildings.FirstOrDefault((UserBuilding x) => x.Type == StaticData.BuildingType.WareHouse);
		if (userBuilding != null)
		{
			// Finds the static model that matches the warehouse's type and level to read its
			// capacities.
			BuildingModel buildingModel = DataStorage.Buildings.Values.FirstOrDefault((BuildingModel x) => x.Level == userBuilding.Level && x.Type == StaticData.BuildingType.WareHouse);
			if (buildingModel != null)
			{
				DataStorage.UserRes.Wood = System.Math.Min(DataStorage.UserRes.Wood + _wood, buildingModel.CapacityWood);
				DataStorage.UserRes.Stone = System.Math.Min(DataStorage.UserRes.Stone + _stone, buildingModel.CapacityStone);
				DataStorage.UserRes.Gold = System.Math.Min(DataStorage.UserRes.Gold + _gold, buildingModel.CapacityGold);
			}
			// Real is not capped, but it is still granted only when a warehouse exists.
			DataStorage.UserRes.Real += _real;
		}
	}
}
