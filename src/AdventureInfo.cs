/*
 * Shows the details of the adventure chosen on the map: its title, description, enemy crew,
 * rewards, experience and star toggles for the star level stored in BattleScreensManager. OnShow
 * finds the adventure model by BattleScreensManager.AdventureId, fills the crew list and then
 * calls ShowReward for the reward list. Both lists reuse pooled clones of a hidden sample item and
 * hide any clones left over. The start button either launches the adventure or opens ship
 * selection, depending on the tag the screen was shown with.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class AdventureInfo : GuiScreen
{
	/// <summary>
	/// Pooled crew rows, reused by index across shows; the list only grows.
	/// </summary>
	private readonly List<CrewItem> _itemsCrew = new List<CrewItem>();

	private readonly List<RewardItem> _itemsReward = new List<RewardItem>();

	private Text _name;

	private Text _desc;

	private Text _expa;

	private GameObject _sampleCrewItem;

	/// <summary>
	/// Last crew row filled by OnShow; Update sizes the scroll area to it.
	/// </summary>
	private GameObject _lastCrewItem;

	private GameObject _sampleRewardItem;

	private Toggle _star0;

	private Toggle _star1;

	private Toggle _star2;

	public AdventureInfo()
	{
		IsOver = true;
	}

	protected override void Awake()
	{
		base.Awake();
		// The null check keeps the child lookups from running again if Awake is called more than
		// once.
		if (_name == null)
		{
			_name = GetChild<Text>("txt_name");
			_desc = GetChild<Text>("txt_desc");
			_expa = GetChild<Text>("txt_expa_val");
			_sampleCrewItem = GetChild<CrewItem>("crew_item").gameObject;
			_sampleCrewItem.SetActive(value: false);
			_sampleRewardItem = GetChild<RewardItem>("item").gameObject;
			_sampleRewardItem.SetActive(value: false);
			_star0 = GetChild<Toggle>("star0");
			_star1 = GetChild<Toggle>("star1");
			_star2 = GetChild<Toggle>("star2");
		}
	}

	private void Update()
	{
		// Runs every frame, so the scroller follows the crew list as it changes; if no crew was
		// ever shown, this passes null.
		Helper.ResizeScrollerContext(_lastCrewItem, true);
	}

	public override void OnShow()
	{
		base.OnShow();
		StaticData.AdvStars stars = BattleScreensManager.AdventureStars;
		StaticData.AdventureModel adventure = DataStorage.Adventures.Values.FirstOrDefault((StaticData.AdventureModel x) => x.ID == BattleScreensManager.AdventureId);
		// An unknown id leaves the screen showing whatever it showed before.
		if (adventure == null)
		{
			return;
		}
		_name.text = StaticData.Language.Get(adventure.Title);
		_desc.text = StaticData.Language.Get(adventure.Description);
		// Only Unit crew entries for this adventure at the chosen star level are listed.
		IEnumerable<StaticData.AdventureCrewModel> crew = from x in DataStorage.AdventuresCrew.Values
			where x.Adventure == adventure.ID && x.Stars == stars && x.Type == StaticData.CrewType.Unit
			select x;
		// The sample is active while cloning so new clones start active; it is hidden again below.
		_sampleCrewItem.SetActive(value: true);
		int count = 0;
		foreach (StaticData.AdventureCrewModel crewModel in crew)
		{
			CrewItem crewItem;
			if (count >= _itemsCrew.Count)
			{
				crewItem = Helper.Clone<CrewItem>(_sampleCrewItem);
				_itemsCrew.Add(crewItem);
			}
			else
			{
				crewItem = _itemsCrew[count];
			}
			_lastCrewItem = crewItem.gameObject;
			crewItem.gameObject.SetActive(value: true);
			crewItem.Setup(crewModel, stars);
			count++;
		}
		// Hides pooled rows beyond this adventure's crew count, e.g. five pooled rows and three
		// crew leave rows 3 and 4 hidden.
		for (; count < _itemsCrew.Count; count++)
		{
			_itemsCrew[count].gameObject.SetActive(value: false);
		}
		_sampleCrewItem.SetActive(value: false);
		ShowReward(adventure, stars);
		// Star toggles follow the star level being played; for a Boss at Star2 only star0 is on,
		// while a non-Boss at Star2 or higher turns all three on.
		_star0.isOn = stars > StaticData.AdvStars.Star1;
		_star1.isOn = stars > StaticData.AdvStars.Star2 || (adventure.Type != StaticData.AdventureType.Boss && stars > StaticData.AdvStars.Star1);
		_star2.isOn = stars > StaticData.AdvStars.Star3 || (adventure.Type != StaticData.AdventureType.Boss && stars > StaticData.AdvStars.Star1);
	}

	private void ShowReward(StaticData.AdventureModel adventure, StaticData.AdvStars stars)
	{
		// Stays "+0" unless an Exp reward row is found; an Exp row sets the label and gets no
		// item.
		_expa.text = "+0";
		IEnumerable<StaticData.AdventureRewardModel> rewards = from x in DataStorage.AdventuresReward.Values
			where x.Adventure == adventure.ID && x.Stars == stars
			select x;
		_sampleRewardItem.SetActive(value: true);
		int count = 0;
		foreach (StaticData.AdventureRewardModel rewardModel in rewards)
		{
			if (rewardModel.Type == StaticData.RewardType.Exp)
			{
				_expa.text = "+" + rewardModel.Value;
				continue;
			}
			RewardItem rewardItem;
			// Reward items use their own counter, so skipped Exp rows leave no gaps in the pool.
			if (count >= _itemsReward.Count)
			{
				rewardItem = Helper.Clone<RewardItem>(_sampleRewardItem);
				_itemsReward.Add(rewardItem);
			}
			else
			{
				rewardItem = _itemsReward[count];
			}
			rewardItem.gameObject.SetActive(value: true);
			rewardItem.Setup(rewardModel);
			count++;
		}
		for (; count < _itemsReward.Count; count++)
		{
			_itemsReward[count].gameObject.SetActive(value: false);
		}
		_sampleRewardItem.SetActive(value: false);
	}

	public override void OnBtnClick(Button btn)
	{
		if (btn.name.StartsWith("btn_start"))
		{
			// The "battle" tag means a ship is already chosen, so the adventure starts with the
			// ship at index BattleScreensManager.UserShip.
			if (_showTag == "battle")
			{
				new CmdAdventureStart(DataStorage.UserShips.Ships[BattleScreensManager.UserShip], BattleScreensManager.AdventureId).DoIt();
			}
			else
			{
				_manager.SwitchScreen("choiсe_ship adventure");
			}
		}
		else
		{
			base.OnBtnClick(btn);
		}
	}
}
