/*
 * Shows the armory's supports in a filtered grid of pooled cells, with details and upgrade buttons
 * for the selected one. OnShow clears the detail texts and calls OnFilterChanged. OnFilterChanged
 * reads the filter toggles, rebuilds the grid from the user's supports, keeps or picks a selection
 * and then calls ShowSelectionInfo. Clicking a cell reaches OnInfo, which changes the selection
 * and refreshes the details. The upgrade buttons go through BuySelSupport, which checks funds,
 * runs CmdUpgradeSupport and rebuilds the grid. _selSupport and _skipInfo are shared between these
 * methods, and Update keeps the scroll area sized to the last cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UserData;
using Object = UnityEngine.Object;
using Toggle = UnityEngine.UI.Toggle;
using Text = UnityEngine.UI.Text;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

class Armory : GuiScreen
{
    public Armory()
    {
        IsOver = true;
    }

    /// <summary>
    /// Pool of grid cells cloned from _sampleItem; cells are reused by position, and the surplus is
    /// hidden rather than destroyed.
    /// </summary>
    private readonly List<ArmoryItem> _items = new List<ArmoryItem>();
    private Text _caption;
    private GameObject _sampleItem;
    /// <summary>
    /// Last cell activated by OnFilterChanged, which Update passes to Helper.ResizeScrollerContext.
    /// </summary>
    private GameObject _lastItem;
    private Text _selName;
    private Text _selDesc;
    private VarParams _params;
    private CrewItem _summon;
    private CrewItem _nextSummon;
    private Toggle _cannon;
    private Toggle _harpun;
    private Toggle _magic;
    private Text _maxLevel;
    private Text _reqArmory;
    private Image _rechargeIcon;
    private Text _rechargePrice;
    private Image _upgradeIcon;
    private Text _upgradePrice;
    private Image _greyIcon;
    private Text _greyPrice;
    private Text _upgradeRealPrice;
    private Text _greyRealPrice;
    private ButtonAnims _btnUpgrade;
    private Image _btnGrey;
    private ButtonAnims _btnRealUpgrade;
    private Image _btnRealGrey;
    /// <summary>
    /// Set while OnFilterChanged builds the grid, so any OnInfo raised during that time leaves the
    /// selection alone.
    /// </summary>
    private bool _skipInfo;
    /// <summary>
    /// Selected cell, kept as a reference to a pooled cell rather than a model; null means nothing
    /// is selected.
    /// </summary>
    private ArmoryItem _selSupport;

    protected override void OnStart()
    {
        base.OnStart();

        _caption = GetChild<Text>("txt_ribbon");
        // The template cell is found by name and hidden; OnFilterChanged shows it only while the
        // grid is being built.
        _sampleItem = GetChild<ArmoryItem>("item").gameObject;
        _sampleItem.SetActive(false);
        _selName = GetChild<Text>("txt_sel_name");
        _selDesc = GetChild<Text>("txt_desc");
        _params = GetChild<VarParams>("params");
        _cannon = GetChild<Toggle>("filter_cannon");
        _harpun = GetChild<Toggle>("filter_harpun");
        _magic = GetChild<Toggle>("filter_magic");
        _reqArmory = GetChild<Text>("txt_req_level");
        _maxLevel = GetChild<Text>("txt_max_level");
        _summon = GetChild<CrewItem>("btn_summon");
        _nextSummon = GetChild<CrewItem>("btn_summon1");

        _rechargeIcon = GetChild<Image>("ico_price");
        _rechargePrice = GetChild<Text>("txt_price_val");

        _btnUpgrade = GetChild<ButtonAnims>("btn_up");
        _upgradeIcon = _btnUpgrade.gameObject.GetChild<Image>("gold");
        _upgradePrice = _btnUpgrade.gameObject.GetChild<Text>("txt_price_gold");

        _btnRealUpgrade = GetChild<ButtonAnims>("btn_up_real");
        _upgradeRealPrice = _btnRealUpgrade.gameObject.GetChild<Text>("txt_price_real");

        _btnGrey = GetChild<Image>("btn_up_grey");
        _greyIcon = _btnGrey.gameObject.GetChild<Image>("gold");
        _greyPrice = _btnGrey.gameObject.GetChild<Text>("txt_price_gold");

        _btnRealGrey = GetChild<Image>("btn_up_real_grey");
        _greyRealPrice = _btnRealGrey.gameObject.GetChild<Text>("txt_price_real");
    }

    public override void OnShow()
    {
        base.OnShow();

        // Dragging of the island camera is switched off while this screen is shown.
        Camera.main.GetComponent<CameraIsland>().DragEnabled = false;

        _caption.text = StaticData.Language.Get(HelperDataStorage.GetBuildinModel(BuildingType.Armory).Title);

        _selName.text = string.Empty;
        _selDesc.text = string.Empty;
        _params.Hide();
        // The template is active while the grid is built, so cells cloned from it during that time
        // come from an active object.
        _sampleItem.SetActive(true);

        OnFilterChanged();
    }

    public void OnFilterChanged()
    {
        // Toggles are checked in the order _cannon, _harpun, _magic, so a later one that is on
        // wins; with none on, the type stays None.
        var supportType = SupportType.None;
        if (_cannon.isOn)
        {
            supportType = SupportType.Cannon;
        }
        if (_harpun.isOn)
        {
            supportType = SupportType.Harpun;
        }
        if (_magic.isOn)
        {
            supportType = SupportType.Magic;
        }
        // A selection of another type is dropped here, so the first matching cell in the loop
        // below becomes selected.
        if (_selSupport != null && _selSupport.Model.Type != supportType)
        {
            _selSupport = null;
        }

        var supports = DataStorage.UserSupports.Support.ToList();
        // The comparer subtracts x's Avatar from y's, so supports are ordered by Avatar from
        // highest to lowest.
        supports.Sort((x, y) => DataStorage.Supports[y.Support].Avatar - DataStorage.Supports[x.Support].Avatar);

        _skipInfo = true;
        var idx = 0;
        foreach (var support in supports)
        {
            var model = DataStorage.Supports[support.Support];

            if (supportType != model.Type)
            {
                continue;
            }

            ArmoryItem item;
            // A new cell is cloned only when the pool runs out, and its OnInfo handler is
            // subscribed once, at creation.
            if (idx >= _items.Count)
            {
                item = Helper.Clone<ArmoryItem>(_sampleItem);
                item.OnInfo += OnInfo;
                _items.Add(item);
            }
            else
            {
                item = _items[idx];
            }
            _lastItem = item.gameObject;
            item.gameObject.SetActive(true);
            item.Setup(model);

            if (_selSupport == null)
            {
                _selSupport = item;
            }

            // Only the selected cell's toggle is on; all others are switched off.
            item.GetComponent<Toggle>().isOn = (item == _selSupport);

            idx++;
        }

        // The grid is padded with empty cells to at least nine and to a multiple of three. For
        // example, 4 matches give 9 cells with 5 empty, and 10 matches give 12 cells with 2 empty.
        var total = Math.Max(9, idx);
        if (total % 3 > 0)
        {
            total += 3 - total % 3;
        }

        for (var i = idx; i < total; i++)
        {
            ArmoryItem empty;
            // idx advances together with i, so it is the position of the cell being padded.
            if (idx >= _items.Count)
            {
                empty = Helper.Clone<ArmoryItem>(_sampleItem);
                empty.OnInfo += OnInfo;
                _items.Add(empty);
            }
            else
            {
                empty = _items[idx];
            }
            _lastItem = empty.gameObject;
            // A null model marks the cell as padding, and its toggle is forced off so it never
            // shows as selected.
            empty.Setup(null);
            empty.gameObject.SetActive(true);
            empty.GetComponent<Toggle>().isOn = false;

            idx++;
        }

        // Pooled cells beyond the total, left from a longer grid, are hidden.
        while (idx < _items.Count)
        {
            _items[idx++].gameObject.SetActive(false);
        }

        // The template is hidden again, and clicks on cells count as selections once more.
        _sampleItem.SetActive(false);
        _skipInfo = false;

        // If the filter matches nothing, the previous detail texts remain, but the buttons that
        // upgrade go, as nothing is selected.
        if (_selSupport != null)
        {
            ShowSelectionInfo();
        }
        else
        {
            _btnUpgrade.gameObject.SetActive(false);
            _btnRealUpgrade.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handler for a cell's OnInfo event; it makes that cell the selection unless a rebuild is
    /// under way.
    /// </summary>
    private void OnInfo(ArmoryItem item)
    {
        if (_skipInfo)
        {
            return;
        }
        _selSupport = item;
        ShowSelectionInfo();
    }

    /// <summary>
    /// Fills the detail panel for _selSupport, which must not be null. The next level is the
    /// support with the same Avatar and a Level one higher. Without one, the panel shows the
    /// max-level label and no upgrade buttons.
    /// </summary>
    private void ShowSelectionInfo()
    {
        _selName.text = StaticData.Language.Get(_selSupport.Model.Title);
        _selDesc.text = StaticData.Language.Get(_selSupport.Model.Description);
        var curLevel = UserBuilding.GetBuildingLevelOfType(BuildingType.Armory);
        // The recharge cost is taken as the largest of the three resource costs.
        var curPrice = new []
        {
            _selSupport.Model.WoodCost,
            _selSupport.Model.StoneCost,
            _selSupport.Model.GoldCost
        }.Max();
        var next = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _selSupport.Model.Avatar && x.Level == _selSupport.Model.Level + 1);
        if (next != null)
        {
            _params.Setup(_selSupport.Model, next);
            _reqArmory.text = StaticData.Language.Get("require_armory_level") + next.RestrictionValue;
            _nextSummon.gameObject.SetActive(next.SpawnId > 0);
            if (next.SpawnId > 0)
            {
                _nextSummon.Setup(DataStorage.Units[next.SpawnId], next.SpawnCount, string.Empty);
            }

            var newPrice = new[]
            {
                next.WoodCost,
                next.StoneCost,
                next.GoldCost
            }.Max();
            // When the price does not change, it shows alone. Otherwise the current price is
            // followed, in green, by the difference passed through Helper.Signed; for example, 100
            // rising to 150 shows 100 with Signed(50).
            _rechargePrice.text = newPrice == curPrice ? curPrice.ToString() : curPrice + " <color=green>" + Helper.Signed(newPrice - curPrice) + "</color>";

            // The resource upgrade price is the next level's largest cost times its Capacity times
            // SupportUpgradeResourcesCoef, rounded; for example, 200 * 3 * 0.5 = 300.
            // BuySelSupport computes the same figure when it checks funds.
            var realUpgrade = Mathf.RoundToInt(newPrice * next.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef"));
            // The icon shows wood if the next level costs wood, else stone if it costs stone, else
            // gold.
            _upgradeIcon.sprite = ResourcesStorage.GetSprite(next.WoodCost > 0 ? "wood" : next.StoneCost > 0 ? "stone" : "gold");
            _upgradePrice.text = realUpgrade.ToString();

            // The grey buttons carry the same prices, so a locked upgrade still shows what it will
            // cost.
            _greyIcon.sprite = ResourcesStorage.GetSprite(next.WoodCost > 0 ? "wood" : next.StoneCost > 0 ? "stone" : "gold");
            _greyPrice.text = realUpgrade.ToString();

            // The real-currency price is the next level's RealCost times Capacity times
            // SupportUpgradeRealCoef, rounded, and appears on both the active and the grey real
            // button.
            var upgradeReal = Mathf.RoundToInt(next.RealCost * next.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef"));
            _upgradeRealPrice.text = upgradeReal.ToString();
            _greyRealPrice.text = upgradeReal.ToString();
        }
        else
        {
            // At max level only the current stats are shown; the upgrade price texts keep their
            // old values because every upgrade button is hidden below.
            _params.Setup(_selSupport.Model);
            _reqArmory.text = string.Empty;
            _nextSummon.gameObject.SetActive(false);
            _rechargePrice.text = curPrice.ToString();
        }

        _maxLevel.enabled = next == null;
        // Active buttons appear once the armory level reaches the next level's RestrictionValue,
        // and grey ones appear below it; at max level neither appears.
        _btnUpgrade.gameObject.SetActive(next != null && curLevel >= next.RestrictionValue);
        _btnRealUpgrade.gameObject.SetActive(next != null && curLevel >= next.RestrictionValue);
        _btnGrey.gameObject.SetActive(next != null && curLevel < next.RestrictionValue);
        _btnRealGrey.gameObject.SetActive(next != null && curLevel < next.RestrictionValue);

        _summon.gameObject.SetActive(_selSupport.Model.SpawnId > 0);
        if (_selSupport.Model.SpawnId > 0)
        {
            _summon.Setup(DataStorage.Units[_selSupport.Model.SpawnId], _selSupport.Model.SpawnCount, string.Empty);
        }

        _rechargeIcon.sprite = ResourcesStorage.GetSprite(_selSupport.Model.WoodCost > 0 ? "wood" : _selSupport.Model.StoneCost > 0 ? "stone" : "gold");
    }

    /// <summary>
    /// Clicks are routed by button name. The summon buttons open the unit_info screen for the unit
    /// shown on that button, and any other button goes to the base screen.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_up")
        {
            BuySelSupport(false);
        }
        else if (btn.name == "btn_up_real")
        {
            BuySelSupport(true);
        }
        else if (btn.name == "btn_summon")
        {
            _manager.SwitchScreen("unit_info  " + _summon.UnitModel.ID);
        }
        else if (btn.name == "btn_summon1")
        {
            _manager.SwitchScreen("unit_info  " + _nextSummon.UnitModel.ID);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Checks funds against the upgrade price shown on the button, as CmdUpgradeSupport charges it.
    /// It then runs the upgrade command and rebuilds the grid so the new level is shown.
    /// </summary>
    private void BuySelSupport(bool real)
    {
        // First throws if no next level exists; the buttons that call this are active only when
        // one does.
        var next = DataStorage.Supports.Values.First(x => x.Avatar == _selSupport.Model.Avatar && x.Level == _selSupport.Model.Level + 1);
        if (real)
        {
            // This is the same figure shown on the real-price button, and it is checked against
            // the user's Real balance.
            var price = Mathf.RoundToInt(next.RealCost * next.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef"));
            if (price > DataStorage.UserRes.Real)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                return;
            }
        }
        else
        {
            // The whole price falls on the first non-zero cost, in the order wood, stone, gold.
            var price = Mathf.RoundToInt(new[] { next.WoodCost, next.StoneCost, next.GoldCost }.Max() * next.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef"));
            // For example, costs of 0, 200 and 0 give wood 0, stone equal to the price and gold 0;
            // if all three costs are zero, the price is 0 and falls on gold.
            var wood = next.WoodCost > 0 ? price : 0;
            var stone = wood == 0 && next.StoneCost > 0 ? price : 0;
            var gold = wood == 0 && stone == 0 ? price : 0;
            if (!DataStorage.UserRes.HaveResources(wood, stone, gold))
            {
                MessagesController.ShowNotEnoughtForPrice(wood, stone, gold, 0);
                return;
            }
        }

        var cmd = new CmdUpgradeSupport(_selSupport.Model, real);
        cmd.DoIt();

        OnFilterChanged();
    }

    /// <summary>
    /// Runs every frame, sizing the scroll content so it reaches _lastItem.
    /// </summary>
    private void Update()
    {
        Helper.ResizeScrollerContext(_lastItem, true);
    }
}
