/*
 * Shows the player's wood, stone, gold and Real counts as text every frame. It also fills the
 * wood, stone and gold bars against the warehouse model's capacities. Awake looks up the UI
 * elements once by child name, and Update reads the current values from DataStorage.
 */
using UnityEngine;
using UnityEngine.UI;

class ResourcePanel : MonoBehaviour
{
	Text _wood;
	Text _stone;
	Text _gold;
	Text _real;
	Slider _fillWood;
	Slider _fillStone;
	Slider _fillGold;

	void Awake()
	{
		if(null != _wood)
			return;

		_wood	= Helper.GetChild<Text>(this.gameObject, "txt_wood_top");
		_stone	= Helper.GetChild<Text>(gameObject, "txt_stone_top");
		_gold	= Helper.GetChild<Text>(gameObject, "txt_gold_top");
		_real	= Helper.GetChild<Text>(gameObject, "txt_skull_top");

		GameObject go;

		go = Helper.GetChild<Image>(gameObject, "res_wood").gameObject;
		// Each bar is the "capacity" slider inside its resource icon image.
		_fillWood = Helper.GetChild<Slider>(go, "capacity");

		go = Helper.GetChild<Image>(gameObject, "res_stone").gameObject;
		_fillStone = Helper.GetChild<Slider>(go, "capacity");

		go = Helper.GetChild<Image>(gameObject, "res_gold").gameObject;
		_fillGold = Helper.GetChild<Slider>(go, "capacity");
	}

	void Update()
	{
		// The text labels are refreshed only after Awake has found them.
		if(null != _wood)
		{
			_wood.text = DataStorage.UserRes.Wood.ToString();
			_stone.text = DataStorage.UserRes.Stone.ToString();
			_gold.text = DataStorage.UserRes.Gold.ToString();
			_real.text = DataStorage.UserRes.Real.ToString();
		}

		// Capacities are re-read every frame, so a change to the warehouse model shows up on the
		// bars at once.
		StaticData.BuildingModel model = HelperDataStorage.GetBuildinModel(StaticData.BuildingType.WareHouse);

		_fillWood.maxValue = model.CapacityWood;
		_fillWood.value = DataStorage.UserRes.Wood;

		_fillStone.maxValue = model.CapacityStone;
		_fillStone.value = DataStorage.UserRes.Stone;

		_fillGold.maxValue = model.CapacityGold;
		_fillGold.value = DataStorage.UserRes.Gold;
	}
}
