/*
 * Finds a PvP opponent for the value in _showParam and shows what a fight against it would bring.
 * OnShow and the skip button both send a search request, and OnFoundOpponent stores the answer in
 * _answer. From that answer it fills the nick, ship, rating change, experience, crew slots, reward
 * items and next price. The start button sends the stored opponent's ID back. Once that request
 * completes, it hands _answer to BattleScreensManager and loads one of three battle scenes at
 * random, so a search answer must have arrived before start is pressed.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using Object = UnityEngine.Object;

class PvpInfo : GuiScreen
{
    public PvpInfo()
    {
        IsOver = true;
    }

    /// <summary>
    /// Reward items cloned from _sampleRewardItem and reused by position.
    /// </summary>
    private readonly List<RewardItem> _itemsReward = new List<RewardItem>();
    /// <summary>
    /// The eight fixed crew slots, bound in OnStart as crew_item0 to crew_item7.
    /// </summary>
    private readonly List<CrewItem> _crewItems = new List<CrewItem>();
    private GameObject _search;
    /// <summary>
    /// Last search answer; OnBtnClick reads the opponent ID from it and passes it on as the battle
    /// crew.
    /// </summary>
    private utils.JSONNode _answer;
    private GameObject _sampleRewardItem;
    private CrewItem _capitan;
    private Image _ship;
    private Text _name;
    private Text _rating;
    private Text _expa;
    private Text _price;
    private Text _shipLevel;

    protected override void OnStart()
    {
        base.OnStart();

        _search = null;
        _name = GetChild<Text>("txt_nick");
        _rating = GetChild<Text>("txt_rating_val");
        _expa = GetChild<Text>("txt_expa_val");
        _price = GetChild<Text>("txt_price_val");
        _shipLevel = GetChild<Text>("txt_ship_level");
        _capitan = GetChild<CrewItem>("captain");

        for (var i = 0; i < 8; i++)
        {
            _crewItems.Add(GetChild<CrewItem>("crew_item" + i));
        }

        _ship = GetChild<Image>("ship_icon");
        _sampleRewardItem = GetChild<RewardItem>("item").gameObject;
        _sampleRewardItem.SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();

        SetSearchVisible(true);
        Helper.DoComplexRequest("pvpa/search/" + _showParam, OnFoundOpponent);
    }

    private void OnFoundOpponent(utils.JSONNode answer)
    {
        SetSearchVisible(false);
        _answer = answer;

        _name.text = _answer.GetKey("Name");
        // The answer also carries the user's resources, which are written into DataStorage.
        DataStorage.UserRes.Update(_answer["UserRes"]);

        var shipId = answer.GetInt("Ship");
        var level = answer.GetInt("ShipLevel", 1);
        var skinAvatar = answer.GetInt("ShipSkin", 1);
        // The skin is the first one, in the collection's order, that has the ship's ID and skin
        // avatar and a Level not above the ship's; with none found, the previous sprite stays.
        var skin = DataStorage.ShipsSkins.Values.FirstOrDefault(x => x.ID == shipId && x.Level <= level && x.Avatar == skinAvatar);
        if (skin != null)
        {
            _ship.sprite = ResourcesStorage.GetSprite("GUI/Ships/" + skin.Prefub);
        }
        _shipLevel.text = level.ToString();

        var rew = _answer["Reward"];
        // For example, WinRating 25 and LoseRating -10 give +25 followed by (-10) in red.
        _rating.text = string.Format("+{0}<color=red>({1})</color>", rew.GetInt("WinRating"), rew.GetInt("LoseRating"));
        _expa.text = rew.GetKey("Exp");

        var crew = _answer.GetArray("Crew");
        var c = 0;
        // The loop runs until every crew entry is used and eight slots are reached. A Hero unit
        // goes to the captain slot, the others fill slots in order, and the remaining slots are
        // hidden; for example, a hero and three units fill slots 0 to 2 and hide 3 to 7.
        for (var i = 0; i < crew.Count || c < 8; i++)
        {
            if (i < crew.Count)
            {
                var unit = DataStorage.Units[crew[i].GetInt("UnitID")];
                if (unit.UnitType == UnitType.Hero)
                {
                    _capitan.Setup(unit, 0, "_result");
                }
                else
                {
                    _crewItems[c++].Setup(unit, 0);
                }
            }
            else
            {
                _crewItems[c++].HideIcon();
            }
        }

        var w = rew.GetInt("Wood");
        var s = rew.GetInt("Stone");
        var g = rew.GetInt("Gold");

        // Only positive rewards are shown, packed from the first item, and pooled items past them
        // are hidden; the template is active only while items may be cloned.
        _sampleRewardItem.SetActive(true);
        c = 0;
        if (w > 0)
        {
            AddReward(RewardType.Wood, w, c++);
        }
        if (s > 0)
        {
            AddReward(RewardType.Stone, s, c++);
        }
        if (g > 0)
        {
            AddReward(RewardType.Gold, g, c++);
        }
        for (; c < _itemsReward.Count; c++)
        {
            _itemsReward[c].gameObject.SetActive(false);
        }
        _sampleRewardItem.SetActive(false);
        _price.text = _answer.GetKey("NextPrice");
    }

    /// <summary>
    /// Shows one reward at position idx, cloning a new item when the pool is short; wood, stone and
    /// gold also get the matching bonus of the user's current division.
    /// </summary>
    private void AddReward(RewardType type, int val, int idx)
    {
        RewardItem item;
        if (idx >= _itemsReward.Count)
        {
            item = Helper.Clone<RewardItem>(_sampleRewardItem);
            _itemsReward.Add(item);
        }
        else
        {
            item = _itemsReward[idx];
        }
        item.gameObject.SetActive(true);

        var div = DataStorage.Divisions[DataStorage.UserProgress.Division];
        if (type == RewardType.Wood)
        {
            item.Setup(type, val, div.BonusWood);
        }
        else if (type == RewardType.Stone)
        {
            item.Setup(type, val, div.BonusStone);
        }
        else if (type == RewardType.Gold)
        {
            item.Setup(type, val, div.BonusGold);
        }
        else
        {
            item.Setup(type, val);
        }
    }

    private void SetSearchVisible(bool val)
    {
        if (_search != null)
        {
            _search.SetActive(val);
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name.StartsWith("btn_start"))
        {
            Helper.DoBaseRequest("pvpa/select/" + _answer.GetKey("ID"), () =>
            {
                // _showParam is also used as the ID of the user's ship, and that ship's list index
                // becomes the battle ship.
                var ship = DataStorage.UserShips.Ships.FirstOrDefault(x => x.ID == _showParam);
                BattleScreensManager.UserShip = DataStorage.UserShips.Ships.IndexOf(ship);
                BattleScreensManager.Arena = null;
                BattleScreensManager.PvpCrew = _answer;
                var screens = new[] { "Battle", "Battle2", "Battle4" };
                // Random.Range with integer bounds excludes the upper one, so each of the three
                // scenes can be picked.
                _manager.SwitchScreen("loading " + screens[Random.Range(0, screens.Length)]);
            });
        }
        else if (btn.name.StartsWith("btn_skip"))
        {
            SetSearchVisible(true);
            // Skipping repeats the same search, and the shown opponent is replaced when the answer
            // arrives.
            Helper.DoComplexRequest("pvpa/search/" + _showParam, OnFoundOpponent);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }
}
