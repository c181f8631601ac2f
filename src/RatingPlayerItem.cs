/*
 * Fills one leaderboard row from a RatingRecordItem: place, rank change with direction arrows,
 * nick, clan, localized win counts, rating and, on layouts that have it, level with the league
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

using StaticData;

/// <summary>
/// Элемент списка игроков рейтинга.
/// </summary>
internal class RatingPlayerItem : MonoBehaviour
{
	private Text _place;
	private Text _changes;
	private Image _upChanges;
	private Image _downChanges;
	private Text _nick;
	private Text _clan;
	private Text _pvpWins;
	private Text _siegeWins;
	private Text _rating;
	private Text _level;
	private Image _league;
    
	private void Awake()
	{
		if (_place != null)
			return;
		
		_place      = Helper.GetChild<Text>(gameObject, "txt_num");
		_changes    = Helper.GetChild<Text>(gameObject, "txt_increment");
		_upChanges  = Helper.GetChild<Image>(gameObject, "pic_up");
		_downChanges = Helper.GetChild<Image>(gameObject, "pic_down");
		_nick       = Helper.GetChild<Text>(gameObject, "txt_name");
		_clan       = Helper.GetChild<Text>(gameObject, "txt_name_clan");
		_pvpWins    = Helper.GetChild<Text>(gameObject, "txt_win_battle");
		_siegeWins  = Helper.GetChild<Text>(gameObject, "txt_win_siege");
		_rating     = Helper.GetChild<Text>(gameObject, "txt_rating");
		_level      = Helper.GetChild<Text>(gameObject, "txt_number");
        _league     = Helper.GetChild<Image>(gameObject, "ico_league");
	}
	
	public void Setup(RatingRecordItem data, int place)
	{
		_place.text = place.ToString();
		// A zero change shows no text and neither arrow; a positive change shows only the up
		// arrow, and a negative change only the down arrow.
		_changes.text = data.Changes != 0 ? Helper.Signed(data.Changes) : string.Empty;
		_upChanges.enabled   = data.Changes > 0;
		_downChanges.enabled = data.Changes < 0;
		_nick.text = data.Nick;
		_clan.text = data.Clan;
		// The localized strings serve as format patterns that receive the count.
		_pvpWins.text = string.Format(Language.Get("win_battle"), data.Wins);
		_siegeWins.text = string.Format(Language.Get("win_siege"), data.Siege);
		_rating.text = data.Rating.ToString();
		
		// Level text and league icon are filled together, gated only on the level text; the icon
		// comes from the division looked up by the record's Division.
		if (_level != null)
		{
			_level.text = data.Level.ToString();
			var division = DataStorage.Divisions[data.Division];
			_league.sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
		}
	}
}
