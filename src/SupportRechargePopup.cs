/*
 * Prices refilling a support item. Show binds a UserSupport, looks up its model in DataStorage by
 * the support id and prices only the missing charges in real currency. It also prices them in the
 * first resource with a positive cost, checked in the order wood, stone, gold, and shows that
 * resource's icon.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;

internal class SupportRechargePopup : MonoBehaviour
{
    private Text  _goldPrice;
    private Image _goldIcon;
    private Text  _realPrice;

    private void Awake()
    {
        if (_goldPrice != null) return;
        _goldPrice = Helper.GetChild<Text>(gameObject, "txt_gold");
        _realPrice = Helper.GetChild<Text>(gameObject, "txt_real");
        _goldIcon = Helper.GetChild<Image>(gameObject, "gold");
    }

    public UserSupport Support { get; private set; }

    public void Show(UserSupport support)
    {
        Support = support;
        SupportModel model = DataStorage.Supports[Support.Support];
        // Charges still missing: e.g. capacity 5 with 2 left gives 3, so a real cost of 4 shows
        // 12.
        int count = model.Capacity - Support.Count;
        _realPrice.text = (count*model.RealCost)+"";
        // When no resource cost is positive, the resource icon and text keep their previous
        // values.
        if (model.WoodCost > 0)
        {
            _goldIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood");
            _goldPrice.text     = (count*model.WoodCost)+"";
        }
        else if (model.StoneCost > 0)
        {
            _goldIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone");
            _goldPrice.text     = (count*model.StoneCost)+"";
        }
        else if (model.GoldCost > 0)
        {
            _goldIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
            _goldPrice.text     = (count*model.GoldCost)+"";
        }
    }
}
