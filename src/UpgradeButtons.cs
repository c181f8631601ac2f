/*
 * Writes the gold, stone, wood and Real prices of a building level into price labels. Awake caches
 * the labels and the wood and stone price blocks, and Setup fills them from a BuildingModel.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

public class UpgradeButtons : MonoBehaviour {

    private Text _crystals;
    private Text _gold;
    private Text _stone;
    private Text _wood;

    private GameObject _woodBlock;
    private GameObject _stoneBlock;

    void Awake()
    {
        // Skips the lookups when the labels are already cached.
        if (_crystals != null) return;

        _crystals = gameObject.GetChild<Text>("txt_skull_price");
        _gold = gameObject.GetChild<Text>("txt_gold_price");
        _stone = gameObject.GetChild<Text>("txt_stone_price");
        _wood = gameObject.GetChild<Text>("txt_wood_price");

        _stoneBlock = gameObject.GetChild<Image>("StonePrice").gameObject;
        _woodBlock = gameObject.GetChild<Image>("WoodPrice").gameObject;
    }

    public void Setup(BuildingModel model)
    {
        _gold.text = model.GoldCost.ToString();
        _stone.text = model.StoneCost.ToString();
        _wood.text = model.WoodCost.ToString();
        _crystals.text = model.RealCost.ToString();

        // Both blocks are shown or hidden together. With wood 0 and stone 50, both appear and the
        // wood label reads "0".
        _woodBlock.SetActive(model.WoodCost > 0 || model.StoneCost > 0);
        _stoneBlock.SetActive(model.WoodCost > 0 || model.StoneCost > 0);
    }
}
