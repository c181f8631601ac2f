/*
 * Talent screen for one ship, chosen by matching _showParam against ship IDs; it shows the free
 * points, the reset price and four ability rows. The rows change the ship's values directly while
 * the player previews, and OnShow saves talents and stats so that other button clicks first
 * restore them before acting. The gold button sends the chosen increments as a list of ability
 * numbers; the skull button resets all talents when the player has enough Real.
 */
using StaticData;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class ShipUpgrade : GuiScreen
{
    private ShipItem _ship;
    private readonly UpAbilItem[] _abils = new UpAbilItem[4];
    private Text _points;
    private Text _resetPrice;

    private int _oldTalents;
    private int _oldCapacity;
    private int _oldSupport;
    private int _oldRepair;
    private int _oldHold;

    public ShipUpgrade()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();

        _ship = GetChild<ShipItem>("ship");
        _points = GetChild<Text>("txt_points");
        _resetPrice = GetChild<Text>("txt_real");

        for (int i = 0; i < 4; i++)
        {
            _abils[i] = GetChild<UpAbilItem>("abilities" + i);
            _abils[i].OnChange += OnChangeAbility;
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        _ship.Setup(DataStorage.UserShips.Ships.FirstOrDefault(x => x.ID == _showParam));
        _points.text = _ship.Ship.Talents.ToString();
        // Reset price = per-level constant × (level − 1): 50 per level at level 4 gives 150, and
        // level 1 costs 0.
        _resetPrice.text = (DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (_ship.Ship.Level - 1)).ToString();

        _abils[0].Setup(_ship.Ship, 1);
        _abils[1].Setup(_ship.Ship, 2);
        _abils[2].Setup(_ship.Ship, 3);
        _abils[3].Setup(_ship.Ship, 4);

        // These saved values are what OnBtnClick puts back on the ship.
        StoreOldValues();
    }

    private void StoreOldValues()
    {
        _oldTalents = _ship.Ship.Talents;
        _oldCapacity = _ship.Ship.Capacity;
        _oldSupport = _ship.Ship.Support;
        _oldRepair = _ship.Ship.RepairBonus;
        _oldHold = _ship.Ship.Hold;
    }

    /// <summary>
    /// Any row change refreshes all four rows and the point count, since all of them read the same
    /// ship.
    /// </summary>
    private void OnChangeAbility()
    {
        for (int i = 0; i < 4; i++)
        {
            _abils[i].Refresh();
        }

        _points.text = _ship.Ship.Talents.ToString();
    }

    public override void OnBtnClick(Button btn)
    {
        // Up/down clicks return early, so the previewed values stay on the ship.
        if (btn.name == "btn_up" || btn.name == "btn_down")
        {
            return;
        }

        _ship.Ship.Talents = _oldTalents;
        _ship.Ship.Capacity = _oldCapacity;
        _ship.Ship.Support = _oldSupport;
        _ship.Ship.RepairBonus = _oldRepair;
        _ship.Ship.Hold = _oldHold;

        if (btn.name == "btn_up_gold")
        {
            var abils = new System.Collections.Generic.List<int>();
            // One entry per increment: UpCount 2 on the first ability and 1 on the third gives [1,
            // 1, 3].
            for (int ability = 0; ability < 4; ability++)
            {
                for (int num = 0; num < _abils[ability].UpCount; num++)
                {
                    abils.Add(ability + 1);
                }
            }

            // Nothing is sent when no increments were chosen.
            if (abils.Count > 0)
            {
                new CmdShipUpAbils(_ship.Ship, abils).DoIt();
                OnShow();
            }
        }
        else if (btn.name == "btn_up_skull")
        {
            int price = DataStorage.GetConstant("TalentsResetPricePerLevel", 1) * (_ship.Ship.Level - 1);
            if (DataStorage.UserRes.Real < price)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
            }
            else
            {
                new CmdShipResetAbils(_ship.Ship).DoIt();
                OnShow();
            }
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
