/*
 * End-of-battle screen for the arena. OnShow shows the win or lose node by show tag and fills crew
 * rows from the team0 and team1 arrays of BattleScreensManager.Arena. It then applies a per-user
 * result Answer: the hero's own entry sets the reward texts, adds Gold and Real to the user's
 * resources and updates the hero's stored unit, while every entry refreshes matching crew rows.
 * The two buttons load the island with different start screens.
 */
using utils;
using StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;

class ResultArena : GuiScreen
{
	public BattleController Controller { get; set; }
	public JSONNode Answer { get; set; }
	private Text _rewardExp;
	private Text _rewardGold;
	private Text _rewardReal;
	private Text _kills;
	public GameObject WinNode;
	public GameObject LoseNode;
	private readonly List<CrewResultItem> _team0 = new List<CrewResultItem>();
	private readonly List<CrewResultItem> _team1 = new List<CrewResultItem>();
	private CrewResultItem _hero0;
	private CrewResultItem _hero1;

	protected override void OnStart()
	{
		base.OnStart();
		_rewardExp = GetChild<Text>("txt_add_expa");
		_rewardGold = GetChild<Text>("txt_add_rating");
		_rewardReal = GetChild<Text>("txt_skull");
		_kills = GetChild<Text>("txt_kill");
		_hero0 = GetChild<CrewResultItem>("hero0");
		_hero1 = GetChild<CrewResultItem>("hero1");
		// Each team list starts with its hero item, which is also the template for extra rows.
		_team0.Add(_hero0);
		_team1.Add(_hero1);
	}

	public override void OnShow()
	{
		base.OnShow();
		WinNode.SetActive(_showTag == "win");
		LoseNode.SetActive(_showTag == "lose");

		var team = BattleScreensManager.Arena.GetArray("team0");
		for (int i = 0; i < team.Count; i++)
		{
			// Extra rows are cloned from the first item once; a later show reuses them.
			if (i >= _team0.Count)
				_team0.Add(Helper.Clone<CrewResultItem>(_team0[0].gameObject, null));
			_team0[i].Setup(team[i]);
		}
		team = BattleScreensManager.Arena.GetArray("team1");
		for (int i = 0; i < team.Count; i++)
		{
			if (i >= _team1.Count)
				_team1.Add(Helper.Clone<CrewResultItem>(_team1[0].gameObject, null));
			_team1[i].Setup(team[i]);
		}

		if (Answer != null)
		{
			var array = Answer.AsArray;
			for (int i = 0; i < array.Count; i++)
			{
				var userId = array[i].GetInt("User");
				if (userId == Controller.Hero.CrewId)
				{
					_rewardExp.text = array[i].GetKey("Exp");
					_rewardGold.text = array[i].GetKey("Gold");
					_rewardReal.text = array[i].GetKey("Real");
					DataStorage.UserRes.Real += array[i].GetInt("Real");
					DataStorage.UserRes.Gold += array[i].GetInt("Gold");
					// Gold is capped by the capacity of the warehouse config at the user's
					// warehouse level; e.g. 900 gold plus 300 with capacity 1000 leaves 1000.
					// Without a matching config the sum stays uncapped.
					var warehouse = DataStorage.UserBuildings.Buildings.Find(x => x.Type == BuildingType.WareHouse);
					var cfg = DataStorage.Buildings.Values.FirstOrDefault(x => x.Type == BuildingType.WareHouse && x.Level == warehouse.Level);
					if (cfg != null)
					{
						DataStorage.UserRes.Gold = Math.Min(DataStorage.UserRes.Gold, cfg.CapacityGold);
					}

					var unit = array[i]["UserUnit"];
					// The stored unit is matched by the hero model's ID and updated from the
					// entry's UserUnit.
					var userUnit = DataStorage.UserUnits.Units.FirstOrDefault(x => x.Unit == Controller.Hero.Model.ID);
					if (userUnit != null)
					{
						userUnit.Update(unit);
					}
				}
				// Only the first row per team with this user id is refreshed.
				foreach (var ci in _team0)
				{
					if (ci.UserId == userId)
					{
						var unit = UserData.UserUnit.FromJson(array[i]["UserUnit"]);
						ci.Setup(unit, array[i].GetInt("Exp"), string.Empty);
						break;
					}
				}
				foreach (var ci in _team1)
				{
					if (ci.UserId == userId)
					{
						var unit = UserData.UserUnit.FromJson(array[i]["UserUnit"]);
						ci.Setup(unit, array[i].GetInt("Exp"), string.Empty);
						break;
					}
				}
			}
		}
		// The kill count comes from the hero, not from the Answer.
		_kills.text = Language.Get("num_kills") + Controller.Hero.Kills;
	}

	public override void OnBtnClick(Button btn)
	{
		if (btn.name == "btn_home")
		{
			IslandScreenManager.StartScreen = "island";
			_manager.SwitchScreen("loading Island");
		}
		else if (btn.name == "btn_repeat")
		{
			IslandScreenManager.StartScreen = "choice_captain";
			_manager.SwitchScreen("loading Island");
		}
		else
			base.OnBtnClick(btn);
	}
}
