/*
 * Shows one reward: an icon chosen by reward type, a count, a quality frame for equipment and, on
 * layouts that have it, a league bonus badge. The model overload forwards to Setup with no league
 * bonus. Children are resolved in Awake before the base DoAwake.
 */
using UnityEngine;
using UnityEngine.UI;

using StaticData;

internal class RewardItem : ItemWithQuality
{
	private Image _icon;
	private Text  _count;
    private Image _league;
    private Image _leagueIcon;
    private Text _leagueBonus;

    private void Awake()
	{
		if (_icon != null)
			return;
		
		_icon   = Helper.GetChild<Image>(gameObject, "icon");
        _count  = Helper.GetChild<Text> (gameObject, "txt_val");
        _league = Helper.GetChild<Image>(gameObject, "league");
        _leagueBonus = Helper.GetChild<Text>(gameObject, "txt_bonus");
        _leagueIcon = Helper.GetChild<Image>(gameObject, "ico_league");

		DoAwake();
	}

	public void Setup(AdventureRewardModel model)
	{
        Setup(model.Type, model.Value);
	}

    public void Setup(RewardType type, int value, int leagueBonus = 0)
    {
        // Quality is reset first so that only equipment rewards, handled below, get a quality
        // frame.
        SetupQuality(-1);

        switch (type)
        {
            case RewardType.Wood:
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood_reward");
                break;

            case RewardType.Stone:
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone_reward");
                break;

            case RewardType.Gold:
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold_reward");
                break;

            case RewardType.Real:
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/skull_reward");
                break;

            case RewardType.Exp:
                _icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/exp");
                break;

            case RewardType.Equip:
                // For equipment the value is an equip id; an unknown id leaves the icon empty and
                // the quality at -1.
                var equip = DataStorage.Equip.ContainsKey(value) ? DataStorage.Equip[value] : null;
                _icon.sprite = equip != null ? ResourcesStorage.GetSprite("GUI/Equips/" + equip.Icon) : null;

                if (equip != null)
                {
                    SetupQuality(equip.Quality);
                }

                break;

            default:
                // Other reward types leave the previous sprite in place.
                break;
        }

        if (_league != null)
        {
            // The badge shows only for wood, stone or gold with a positive bonus, e.g. Gold with a
            // bonus of 50 shows "+50". Its icon uses the player's current division, not anything
            // from the reward.
            _league.gameObject.SetActive(leagueBonus > 0 && (type == RewardType.Wood || type == RewardType.Stone || type == RewardType.Gold));
            _leagueBonus.text = "+" + leagueBonus;
            var division = DataStorage.Divisions[DataStorage.UserProgress.Division];
            _leagueIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
        }

        if (_count != null)
        {
            // Equipment always counts as one because its value is an id; other types show the
            // value, e.g. Gold 250 shows "x250".
            _count.text = type == RewardType.Equip ? "x1" : "x" + value;
        }
    }
}
