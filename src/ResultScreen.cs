/*
 * Shows the result of a battle and lets the player act on it. On the first OnShow with a server
 * answer, it merges inventory, ship crew units, experience, resources, the ship timer and the
 * adventure record into DataStorage. It then fills the crew, support, reward and resource views
 * from the stored data and picks which navigation buttons to show. Clicks are routed by button
 * name to the info, resurrection, support recharge and repair popups, or to commands and screen
 * switches. All popups share one hide button, and HidePopup closes them together. Update polls
 * timers each frame, and OnShow relies on the child views looked up in OnStart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using utils;

internal class ResultScreen : GuiScreen
{
    /// <summary>
    /// Server reply for this battle, which may be null. Wherever exp is read from it, a null answer
    /// gives 0.
    /// </summary>
    public JSONNode Answer { get; set; }
    public BattleController Controller { get; set; }

    private Text _addRating;
    private Text _addExpa;
    private Text _wood;
    private Text _stone;
    private Text _gold;
    private Text _skull;
    private Button _btnHide;
    private GameObject _sampleRewardItem;
    private GameObject _sampleSupportItem;
    /// <summary>
    /// Screen position captured from whichever popup ShowCrewInfo or ShowCrewResurect opens first.
    /// Both popups are then placed relative to it; a zero vector means it has not been captured
    /// yet.
    /// </summary>
    private Vector3 _offsetCrewInfo;
    /// <summary>
    /// Index 0 holds the hero and indices 1 to 8 hold the crew slots, so button "crewN" maps to
    /// _itemsCrew[N + 1].
    /// </summary>
    private readonly List<CrewResultItem> _itemsCrew = new List<CrewResultItem>();
    private readonly List<RewardItem> _itemsReward = new List<RewardItem>();
    /// <summary>
    /// Starts with 5 clones. ShowSupports adds more when a ship carries more supports.
    /// </summary>
    private readonly List<CrewItem> _itemsSupport = new List<CrewItem>();
    public CrewResurectPopup ResurectHero;
    public CrewResurectPopup ResurectCrew;
    public CrewInfoPopup CrewInfo;
    public GameObject SupportCharge;
    public GameObject ShipRepair;
    public GameObject HeroInfo;
    /// <summary>
    /// Set by each support click, even one that opens nothing, and read by the btn_charge_ buttons.
    /// </summary>
    private CrewItem _selSupport;
    /// <summary>
    /// Set by ShowCrew when it meets a hero unit; until then Update skips its hero check.
    /// </summary>
    private UserData.UserUnit _hero;
    public GameObject Win;
    public GameObject Lose;
    public GameObject Expa;
    public GameObject Rating;
    /// <summary>
    /// Copied from the battle hero's equipment on each OnShow that does not return early; an id
    /// above 0 counts as an occupied slot.
    /// </summary>
    private bool _haveMainHand;
    private bool _haveOffHand;
    private bool _haveArmor;
    /// <summary>
    /// Once set, later OnShow calls only close popups and return, so the answer is merged and the
    /// views are filled once.
    /// </summary>
    private bool _answerParsed;
    private bool _isDaily;
    /// <summary>
    /// Ids of this ship's units that were already dead in storage before the answer's ShipCrew
    /// replaced them; ShowCrew gives them 0 exp.
    /// </summary>
    private readonly List<long> _cadavres = new List<long>();

    protected override void OnStart()
    {
        base.OnStart();
        _addRating = GetChild<Text>("txt_add_rating");
        _addExpa = GetChild<Text>("txt_add_expa");
        _wood = GetChild<Text>("txt_wood");
        _stone = GetChild<Text>("txt_stone");
        _gold = GetChild<Text>("txt_gold");
        _skull = GetChild<Text>("txt_skull");
        // The hero slot must be added first so that the crew slots land at indices 1 to 8.
        _itemsCrew.Add(GetChild<CrewResultItem>("hero"));
        for (int i = 0; i < 8; ++i)
            _itemsCrew.Add(GetChild<CrewResultItem>("crew" + i));
        // Both templates are found under the same child name "item" but through different
        // component types.
        _sampleRewardItem = GetChild<RewardItem>("item").gameObject;
        _sampleRewardItem.SetActive(false);
        _sampleSupportItem = GetChild<CrewItem>("item").gameObject;
        // Clones are made while the template is still active, so they start active; each one is
        // wired to OnSupportClick.
        while (_itemsSupport.Count < 5)
        {
            var support = Helper.Clone<CrewItem>(_sampleSupportItem);
            support.OnChangeState += OnSupportClick;
            _itemsSupport.Add(support);
        }
        _sampleSupportItem.SetActive(false);
        _btnHide = GetChild<Button>("btn_hide_popup");
    }

    private void OnSupportClick(CrewItem support)
    {
        _selSupport = support;
        SupportModel supportModel;
	    
        // An empty slot keeps the selection but opens no popup.
        if (_selSupport.Support == null) return;
        
        supportModel = DataStorage.Supports[_selSupport.Support.Support];
        // A support already at capacity needs no recharge; for example, Capacity 5 with Count 5
        // returns here.
        if (supportModel.Capacity <= _selSupport.Support.Count) return;
        
        _btnHide.gameObject.SetActive(true);
        SupportCharge.SetActive(true);
        // Only x is moved to the clicked slot, so the popup keeps its own height and depth.
        var pos = SupportCharge.transform.position;
        pos.x = _selSupport.transform.position.x;
        SupportCharge.transform.position = pos;
        SupportCharge.GetComponent<SupportRechargePopup>().Show(_selSupport.Support);
    }

    public override void OnShow()
    {
        base.OnShow();
        if (_answerParsed)
        {
            HidePopup();
            return;
        }

        _haveMainHand = Controller.Hero.Equip.MainHand > 0;
        _haveOffHand = Controller.Hero.Equip.OffHand > 0;
        _haveArmor = Controller.Hero.Equip.Cloth > 0;

        // Cleared on every pass but filled only during the merge below, so it must be collected
        // before ShipCrew overwrites the units.
        _cadavres.Clear();
        if (!_answerParsed && Answer != null && Answer["UserRes"] != null)
        {
            _answerParsed = true;
            // The inventory is replaced as a whole, not merged.
            DataStorage.UserInventory.Inventory = new List<UserData.UserEquip>();
            var arr = Answer.GetArray("Inventory");
            for (var i = 0; i < arr.Count; ++i)
                DataStorage.UserInventory.Inventory.Add(UserData.UserEquip.FromJson(arr[i]));

            var ship = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
            foreach (var userCrew in DataStorage.UserCrew.Crew)
            {
                if (userCrew.Type != StaticData.CrewType.Unit) continue;
                if (userCrew.UserShip != ship.ID) continue;
                var unit = DataStorage.UserUnits.Units.Find(x => x.ID == userCrew.CrewID);
                if (unit.Cadaver) _cadavres.Add(unit.ID);
            }
            arr = Answer.GetArray("ShipCrew");
            for (var i = 0; i < arr.Count; ++i)
            {
                var unit = UserData.UserUnit.FromJson(arr[i]);
                // Each returned unit replaces the stored one with the same id: it is removed, then
                // appended, so its position in the list changes.
                DataStorage.UserUnits.Units.RemoveAll(x => x.ID == unit.ID);
                DataStorage.UserUnits.Units.Add(unit);
            }
            var user = Answer["User"];
            if (user != null)
            {
                DataStorage.UserInfo.Experience = user.GetInt("Experience");
            }
            DataStorage.UserRes.Update(Answer["UserRes"]);
            // Only the timer of the matching stored ship is taken from the answer.
            var userShip = UserData.UserShip.FromJson(Answer["UserShip"]);
            if (userShip != null)
            {
                var storedShip = DataStorage.UserShips.Ships.Find(x => x.ID == userShip.ID);
                storedShip.Timer = userShip.Timer;
            }

            // Falls back to the "UserAdventures" key when "UserAdventure" gives null; any stored
            // record for the same adventure is replaced.
            var adventure = UserData.UserAdventure.FromJson(Answer["UserAdventure"]) ?? UserData.UserAdventure.FromJson(Answer["UserAdventures"]);
            if (adventure != null)
            {
                DataStorage.UserAdventures.Adventures.RemoveAll(x => x.Adventure == adventure.Adventure);
                DataStorage.UserAdventures.Adventures.Add(adventure);
            }
        }
        // Computed before the win branch clears a slot, so a won daily still counts as daily for
        // the buttons below.
        _isDaily = DataStorage.UserDailycs.Ad1 == BattleScreensManager.AdventureId
                || DataStorage.UserDailycs.Ad2 == BattleScreensManager.AdventureId
                || DataStorage.UserDailycs.Ad3 == BattleScreensManager.AdventureId;
        if (_showTag == "win")
        {
            // Ad1, Ad2 and Ad3 are checked in order, and only the first match is cleared. For
            // example, if Ad2 matches, Ad2 becomes 0 and AdTimer2 becomes the current timestamp
            // plus 54000.
            if (DataStorage.UserDailycs.Ad1 == BattleScreensManager.AdventureId)
            {
                _isDaily = true;
                DataStorage.UserDailycs.Ad1 = 0;
                DataStorage.UserDailycs.AdTimer1 = (int)UnixTimeStamp.TimeStamp + 54000;
            }
            else if (DataStorage.UserDailycs.Ad2 == BattleScreensManager.AdventureId)
            {
                _isDaily = true;
                DataStorage.UserDailycs.Ad2 = 0;
                DataStorage.UserDailycs.AdTimer2 = (int)UnixTimeStamp.TimeStamp + 54000;
            }
            else if (DataStorage.UserDailycs.Ad3 == BattleScreensManager.AdventureId)
            {
                _isDaily = true;
                DataStorage.UserDailycs.Ad3 = 0;
                DataStorage.UserDailycs.AdTimer3 = (int)UnixTimeStamp.TimeStamp + 54000;
            }
        }

        ShowCrew();
        ShowSupports();
        ShowReward();
        ShowResources();

        var haveQuest = false;
        // haveQuest is true only when no extra tutorial was pending and CheckDopTutors then finds
        // one; in that case next, repeat and map are hidden.
        if (!Tutorial.Instance.HaveDopTutors)
        {
            Tutorial.CheckDopTutors();
            haveQuest = Tutorial.Instance.HaveDopTutors;
        }
        if (Answer != null)
        {
            DataStorage.UserProgress.Update(Answer["UserProgress"]);
            // The loss counter grows only for a lost adventure battle that has an answer, not for
            // PvP or arena battles.
            if (_showTag != "win" && BattleScreensManager.AdventureId > 0 && BattleScreensManager.PvpCrew == null &&
                BattleScreensManager.Arena == null)
            {
                ++DataStorage.UserStats.AdvLose;
            }
        }

        var isMainTutorial = Tutorial.Instance.IsMainTutorial;
        // btn_next needs a win outside the main tutorial, PvP and dailies, and no new quest.
        GetButton("btn_next").Obj.gameObject.SetActive(!haveQuest && _showTag == "win" && !isMainTutorial && 
            BattleScreensManager.PvpCrew == null && !_isDaily);

        // Repeat is blocked in the main tutorial and after winning a daily; a lost daily can still
        // be repeated.
        var canRepeat = true;
        if (isMainTutorial) canRepeat = false;
        else if (_showTag == "win" && _isDaily) canRepeat = false;

        GetButton("btn_repeat").Obj.gameObject.SetActive(!haveQuest && canRepeat);
        GetButton("btn_map").Obj.gameObject.SetActive(!haveQuest && !_isDaily && string.IsNullOrEmpty(Tutorial.Instance.GetCuAction()) && BattleScreensManager.PvpCrew == null);
        
        // Every PvP battle counts as an attack; only a win counts as a win too.
        if (BattleScreensManager.PvpCrew != null)
        {
            DataStorage.UserStats.PvpaAttacks++;
            if (_showTag == "win")
                DataStorage.UserStats.PvpaWins++;
        }

        // Stops camera dragging behind the result screen.
        Camera.main.GetComponent<BattleCamera>().DragEnabled = false;
        Rating.SetActive(BattleScreensManager.PvpCrew != null);

        // Closes any popup left open from an earlier show before the banners are set.
        HidePopup();

        // A tag other than "win" or "lose" shows neither banner.
        Win.SetActive(_showTag == "win");
        Lose.SetActive(_showTag == "lose");
    }

    private void HidePopup()
    {
        _btnHide.gameObject.SetActive(false);
        ResurectHero.gameObject.SetActive(false);
        ResurectCrew.gameObject.SetActive(false);
        CrewInfo.gameObject.SetActive(false);
        SupportCharge.SetActive(false);
        ShipRepair.SetActive(false);
        HeroInfo.SetActive(false);
    }

    private void ShowResources()
    {
        _wood.text = DataStorage.UserRes.Wood.ToString();
        _stone.text = DataStorage.UserRes.Stone.ToString();
        _gold.text = DataStorage.UserRes.Gold.ToString();
        // The skull field shows the Real resource.
        _skull.text = DataStorage.UserRes.Real.ToString();
    }

    /// <summary>
    /// Walks this ship's unit crew entries in storage order. The hero goes to slot 0 with its
    /// equipment flags, and the other units fill slots from 1 upward, with all slots past the last
    /// one filled hidden. It also runs again after a resurrection and when Update revives the hero.
    /// </summary>
    private void ShowCrew()
    {
        // Every unit gets the same exp except those in _cadavres, which get 0.
        var exp = Answer != null ? Answer.GetInt("Exp") : 0;
        var ship = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
	    var idx = 1;
        foreach (var userCrew in DataStorage.UserCrew.Crew)
        {
            if (userCrew.Type != StaticData.CrewType.Unit) continue;
            if (userCrew.UserShip != ship.ID) continue;
            var unit = DataStorage.UserUnits.Units.Find(x => x.ID == userCrew.CrewID);
            var um = DataStorage.Units[unit.Unit];
            CrewResultItem ri;
            if (um.UnitType == StaticData.UnitType.Hero)
            {
                _hero = unit;
                ri = _itemsCrew[0];
            }
            else
            {
                ri = _itemsCrew[idx];
				
                // Queues the Cadaver tutorial for a dead crew unit only if it is not yet complete
                // and the player holds at least the unit's gold resurrection price.
                if (unit.Cadaver && !Tutorial.IsDopTutorComplete(DopTutors.Cadaver) && DataStorage.UserRes.Gold >= um.ResPriceGold)
                {
                    Tutorial.Instance.AddDopTutor(DopTutors.Cadaver);
                }
            }
            ri.gameObject.SetActive(true);
            ri.Setup(unit, _cadavres.Contains(unit.ID) ? 0 : exp, "_result");
            if (um.UnitType != StaticData.UnitType.Hero)
                ++idx;
            else
            {
                ri.SetupEquip(_haveMainHand, _haveOffHand, _haveArmor);
            }
        }

        // Slot 0 is not touched here, so the hero slot keeps its last state.
        while (idx < _itemsCrew.Count)
        {
            _itemsCrew[idx].gameObject.SetActive(false);
            ++idx;
        }
    }

    /// <summary>
    /// Reuses the view at idx or clones a new one, which requires the template to be active.
    /// ShowReward makes it active around its calls.
    /// </summary>
    private void AddReward(StaticData.RewardType type, int val, int idx)
    {
        RewardItem ri;

        if (idx >= _itemsReward.Count)
        {
            ri = Helper.Clone<RewardItem>(_sampleRewardItem);
            _itemsReward.Add(ri);
        }
        else ri = _itemsReward[idx];

        ri.gameObject.SetActive(true);
        // In PvP, wood, stone and gold show the bonus of the player's current division; adventure
        // rewards and other types get none.
        if (BattleScreensManager.PvpCrew != null)
        {
            var d = DataStorage.Divisions[DataStorage.UserProgress.Division];
            if (type == StaticData.RewardType.Wood)
                ri.Setup(type, val, d.BonusWood);
            else if (type == StaticData.RewardType.Stone)
                ri.Setup(type, val, d.BonusStone);
            else if (type == StaticData.RewardType.Gold)
                ri.Setup(type, val, d.BonusGold);
            else ri.Setup(type, val);
        }
        else ri.Setup(type, val);
    }

    private void ShowReward()
    {
        // Both texts default to "+0", and nothing else changes on a loss.
        _addRating.text = "+0";
        _addExpa.text = "+0";
        if (_showTag == "win")
        {
            _sampleRewardItem.SetActive(true);
            var i = 0;
            if (BattleScreensManager.PvpCrew == null)
            {
                // Picks the adventure rewards matching both the adventure id and the star level
                // just played.
                var rm = DataStorage.AdventuresReward.Values.Where(x => x.Adventure == BattleScreensManager.AdventureId && x.Stars == BattleScreensManager.AdventureStars);
	            foreach (var item in rm)
	            {
		            // Exp entries only set the exp text; every other entry takes the next view, so
		            // i counts views, not entries.
		            if (item.Type == StaticData.RewardType.Exp)
		            {
			            _addExpa.text = _showTag == "win" ? "+" + item.Value : "+0";
		            }
		            else
		            {   
			            AddReward(item.Type, item.Value, i);
			            ++i;
		            }
	            }
            }
            else
            {
                // PvP always fills exactly three views, for wood, stone and gold, from the crew's
                // "Reward" node.
                var reward = BattleScreensManager.PvpCrew["Reward"];
                if (_showTag == "win")
                    _addRating.text = string.Format("<color=green>+{0}</color>", reward.GetInt("WinRating"));
                else _addRating.text = string.Format("<color=red>+{0}</color>", reward.GetInt("LoseRating"));
                _addExpa.text = reward.GetKey("Exp");
                var wood = reward.GetInt("Wood");
                var stone = reward.GetInt("Stone");
                var gold = reward.GetInt("Gold");
                i = 0;
                AddReward(StaticData.RewardType.Wood, wood, i++);
                AddReward(StaticData.RewardType.Stone, stone, i++);
                AddReward(StaticData.RewardType.Gold, gold, i++);
            }
            // Hides views left over from an earlier, longer reward list.
            for (; i < _itemsReward.Count; ++i)
            {
                _itemsReward[i].gameObject.SetActive(false);
            }

            _sampleRewardItem.SetActive(false);

            // When the answer carries "ExpFull", it overrides any exp text set above.
            if (Answer != null && Answer["ExpFull"] != null)
            {
                _addExpa.text = _showTag == "win" ? "+" + Answer["ExpFull"].Value : "+0";
            }
        }
    }

    private void ShowHeroResPopup()
    {
        _btnHide.gameObject.SetActive(true);
        ResurectHero.Show(_hero);
        ResurectHero.gameObject.SetActive(true);
    }

    /// <summary>
    /// Dispatches on button name. Exact names and the "btn_eq_item", "crew" and "btn_charge_"
    /// prefixes are tested in this order, and the first match wins.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_home")
        {
            // The island start screen is chosen by priority: PvP first, then daily, then the
            // normal island.
            if (BattleScreensManager.PvpCrew != null)
                IslandScreenManager.StartScreen = "choice_pvp";
            else if (_isDaily)
                IslandScreenManager.StartScreen = "choice_event";
            else IslandScreenManager.StartScreen = "island";
            _manager.SwitchScreen("loading Island");
        }
        else if (btn.name == "btn_map")
        {
            if (BattleScreensManager.PvpCrew == null)
            {
                IslandScreenManager.StartScreen = "adventure";
				_manager.SwitchScreen("loading Adventures");
            }
            else _manager.SwitchScreen("loading Island");
        }
        else if (btn.name == "hero")
        {
            var hero = btn.GetComponent<CrewResultItem>().Unit;
            // A dead hero opens the resurrection popup instead of the info popup.
            if (hero.Cadaver) ShowHeroResPopup();
            else
            {
                _btnHide.gameObject.SetActive(true);
                var exp = Answer != null ? Answer.GetInt("Exp") : 0;
                HeroInfo.SetActive(true);
                HeroInfo.GetComponent<HeroInfoPopup>().Show(Controller.Hero, _itemsCrew[0].Unit, exp);
            }
        }
        else if (btn.name == "btn_hide_popup")
        {
            HidePopup();
        }
        else if (btn.name.StartsWith("btn_eq_item"))
        {
            HeroInfo.GetComponent<HeroInfoPopup>().ShowInventory(btn, _itemsCrew[0].Unit);
        }
        else if (btn.name == "btn_hide_inventory")
        {
            HeroInfo.GetComponent<HeroInfoPopup>().HideInventory();
        }
        else if (btn.name.StartsWith("crew"))
        {
            // The index parsed from the name is shifted by one because slot 0 is the hero.
            var idx = Helper.Parse(btn.name);
            if (_itemsCrew[idx + 1].Unit.Cadaver) ShowCrewResurect(idx);
            else ShowCrewInfo(idx);
        }
        else if (btn.name == "btn_resurrect_gold")
        {
            ResUnit(true);
        }
        else if (btn.name == "btn_resurrect_scull")
        {
            ResUnit(false);
        }
        else if (btn.name.StartsWith("btn_charge_"))
        {
            var skull = btn.name == "btn_charge_skull";
            var support = DataStorage.Supports[_selSupport.Support.Support];
            // Only the missing charges are paid for. For example, Capacity 10, Count 4 and
            // RealCost 3 give need 6 and a price of 18 Real.
            var need = support.Capacity - _selSupport.Support.Count;
            if (skull)
            {
                if (DataStorage.UserRes.Real < need * support.RealCost)
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, 0, (need * support.RealCost));
                    // On a shortfall the popup stays open so the player can pick the other
                    // currency.
                    return;
                }
            }
            else
            {
                var wood = need * support.WoodCost;
                var stone = need * support.StoneCost;
                var gold = need * support.GoldCost;
                if (!DataStorage.UserRes.HaveResources(wood, stone, gold))
                {
                    MessagesController.ShowNotEnoughtForPrice(wood, stone, gold);
                    return;
                }
            }
            // Afterwards, supports and resources are redrawn from storage.
            new CmdSupportRecharge(_selSupport.Support, skull).DoIt();
            ShowSupports();
            ShowResources();
            HidePopup();
        }
        else if (btn.name == "btn_repeat")
        {
            // Repeating needs a living hero first, then a ship whose repair timer has passed;
            // otherwise the matching popup opens.
            if (_hero.Cadaver) ShowHeroResPopup();
            else
            {
                var userShip = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
                if (userShip.Timer > UnixTimeStamp.TimeStamp)
                {
                    _btnHide.gameObject.SetActive(true);
                    ShipRepair.SetActive(true);
                    ShipRepair.GetComponent<ShipRepairPopup>().Show(userShip, _itemsCrew[0].Grayscale);
                }
                else
                {
                    if (BattleScreensManager.PvpCrew != null)
                        _manager.SwitchScreen("start_pvp  " + userShip.ID);
                    else
                    {
                        if (_showTag == "win")
                        {
                            var adv = DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == BattleScreensManager.AdventureId);
                            if (adv != null)
                            {
                                // A win raises the star level by one, capped at Fourth for boss
                                // adventures and at Second for others. For example, a non-boss win
                                // at First restarts at Second, and a win at Second restarts at
                                // Second.
                                if (adv.Type == StaticData.AdventureType.Boss)
                                {
                                    if (BattleScreensManager.AdventureStars != StaticData.AdvStars.Fourth)
                                        BattleScreensManager.AdventureStars = BattleScreensManager.AdventureStars + 1;
                                }
                                else
                                {
                                    if (BattleScreensManager.AdventureStars != StaticData.AdvStars.Second)
                                        BattleScreensManager.AdventureStars = BattleScreensManager.AdventureStars + 1;
                                }
                            }
                        }
                        new CmdAdventureStart(userShip, BattleScreensManager.AdventureId).DoIt();
                    }
                }
            }
        }
        else if (btn.name == "btn_repair_skull")
        {
            var userShip = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
            var exp = userShip.GetExp();
            // The price is 1 plus the remaining repair time scaled by RepairCost / RepairTime. For
            // example, 300 s left with RepairCost 10 and RepairTime 600 gives 1 + 5 = 6.
            var price = 1 + Mathf.RoundToInt((userShip.Timer - UnixTimeStamp.TimeStamp) * exp.RepairCost / (float)exp.RepairTime);
            if (DataStorage.UserRes.Real < price)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                return;
            }
            new CmdShipRepair(userShip, price).DoIt();
            ShowResources();
            HidePopup();
        }
        else if (btn.name == "btn_next")
        {
            var nextId = HelperDataStorage.GetNextAdventure(BattleScreensManager.AdventureId);
            // Starts at First and steps up while the user already has that star level, so the
            // first unearned level of the next adventure is chosen.
            var stars = StaticData.AdvStars.First;
            while (DataStorage.UserAdventures.Have(nextId, stars)) stars = stars + 1;
            BattleScreensManager.AdventureId = nextId;
            BattleScreensManager.AdventureStars = stars;
            _manager.SwitchScreen("adv_info battle");
        }
    }

    private void ResUnit(bool gold)
    {
        // The crew popup takes precedence when it is open; otherwise the hero popup's unit is
        // used.
        var unit = ResurectCrew.gameObject.activeSelf ? ResurectCrew.Unit : ResurectHero.Unit;
        var um = DataStorage.Units[unit.Unit];
        if (gold)
        {
            if (DataStorage.UserRes.Gold < um.ResPriceGold)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, um.ResPriceGold);
                return;
            }
        }
        else
        {
            if (DataStorage.UserRes.Real < um.ResPriceCrystals)
            {
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, um.ResPriceCrystals);
                return;
            }
        }

        // The popup closes right away; crew and resources are redrawn only when the callback runs.
        unit.CallResurect(gold, () =>
            {
                ShowCrew();
                ShowResources();
            }
        );
        HidePopup();
    }

    private void ShowCrewInfo(int idx)
    {
        _btnHide.gameObject.SetActive(true);
        CrewInfo.gameObject.SetActive(true);
        // Whichever popup opens first fixes the shared offset for both popup types.
        if (_offsetCrewInfo == default(Vector3)) _offsetCrewInfo = CrewInfo.transform.position;
        // The popup moves by the distance between the clicked slot and crew0, so crew0 places it
        // at the captured spot.
        CrewInfo.transform.position = _itemsCrew[idx + 1].transform.position - _itemsCrew[1].transform.position + _offsetCrewInfo;
        // idx 2 opens vertically, higher indices are shifted left by one slot width (Left2 for idx
        // 7), and idx 0 and 1 keep the design position.
        if (idx == 2) CrewInfo.SetPosition(PopupPosition.Vertical);
        else if (idx > 2)
        {
            var pos = CrewInfo.transform.localPosition;
            pos.x -= _itemsCrew[1].GetComponent<RectTransform>().rect.width;
            CrewInfo.transform.localPosition = pos;
            CrewInfo.SetPosition(idx == 7 ? PopupPosition.Left2 : PopupPosition.Left);
        }
        else CrewInfo.SetPosition(PopupPosition.Design);
        var exp = Answer != null ? Answer.GetInt("Exp") : 0;
        // Pairs the battle unit from the player's team with the stored unit that has the same id.
        CrewInfo.Show(Controller.PlayerTeam.GetUnit(_itemsCrew[idx + 1].Unit.ID), _itemsCrew[idx + 1].Unit, exp);
    }

    private void ShowCrewResurect(int idx)
    {
        _btnHide.gameObject.SetActive(true);
        ResurectCrew.gameObject.SetActive(true);
        if (_offsetCrewInfo == default(Vector3)) _offsetCrewInfo = ResurectCrew.transform.position;
        // Uses the same layout rules as ShowCrewInfo, so both popups line up over the same slot.
        ResurectCrew.transform.position = _itemsCrew[idx + 1].transform.position - _itemsCrew[1].transform.position + _offsetCrewInfo;
        if (idx == 2) ResurectCrew.SetPosition(PopupPosition.Vertical);
        else if (idx > 2)
        {
            var pos = ResurectCrew.transform.localPosition;
            pos.x -= _itemsCrew[1].GetComponent<RectTransform>().rect.width;
            ResurectCrew.transform.localPosition = pos;
            ResurectCrew.SetPosition(idx == 7 ? PopupPosition.Left2 : PopupPosition.Left);
        }
        else ResurectCrew.SetPosition(PopupPosition.Design);
        ResurectCrew.Show(_itemsCrew[idx + 1].Unit);
    }

    /// <summary>
    /// Fills a view for each support on this ship, then from the supports filled up to 5 shows the
    /// free slots below the slot total empty and locks the rest.
    /// </summary>
    private void ShowSupports()
    {
        var userShip = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
        var ship = DataStorage.Ships[userShip.Ship];
        // The template is made active so that new clones start active, then hidden again after the
        // loop.
        _sampleSupportItem.SetActive(true);
        var support = DataStorage.UserCrew.Crew.Where(x => x.UserShip == userShip.ID);
	    var filled = 0;
        foreach (var userCrew in support)
        {
            if (userCrew.Type != StaticData.CrewType.Support) continue;
            CrewItem ci;
            if (filled >= _itemsSupport.Count)
            {
                ci = Helper.Clone<CrewItem>(_sampleSupportItem);
                _itemsSupport.Add(ci);
            }
            else ci = _itemsSupport[filled];
            ci.Setup(userCrew);
            ++filled;
        }
        _sampleSupportItem.SetActive(false);

        // Slots past the ship's support total are locked; free slots below it show empty.
        for (var i = System.Math.Min(ship.Support + userShip.Support, filled); i < 5; ++i)
        {
            if (i >= ship.Support + userShip.Support)
            {
                _itemsSupport[i].SetLocked();
            }
            else
            {
                _itemsSupport[i].HideIcon();
            }
        }
    }

	private void Update()
	{
		// The guard avoids indexing an empty ship list.
		if (DataStorage.UserShips.Ships.Count > 0)
		{
			var ship = DataStorage.UserShips.Ships[BattleScreensManager.UserShip];
			// Closes every popup, not only the repair one, once the repair timer has passed.
			if (ShipRepair.activeSelf && ship.Timer < UnixTimeStamp.TimeStamp) HidePopup();
		}
		// While a tutorial action is pending, resources are redrawn every frame.
		if (!string.IsNullOrEmpty(Tutorial.Instance.GetCuAction()))
		{
			ShowResources();
		}

        // Revives the hero locally once its timer passes: unit data is requested with an empty
        // callback, and clearing Cadaver makes this run only once.
        if (_hero != null && _hero.Cadaver && _hero.ResTimer <= UnixTimeStamp.TimeStamp)
        {
            Net.Request("user/units", r=>{}, string.Empty, null);
            _hero.Cadaver = false;
            if (ResurectHero.gameObject.activeSelf) HidePopup();
            ShowCrew();
        }
	}
}
