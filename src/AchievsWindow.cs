using System.Collections.Generic;
using StaticData;
using UnityEngine;

/// <summary>
/// Lists the player's objectives in their server order. Rows are pooled and reused; a reward or a
/// reset replaces the list with the one the server returns.
/// </summary>
internal class AchievsWindow : GuiScreen
{
	private GameObject _sampleItem;
	private GameObject _lastItem;
	private readonly List<AchievItem> _items = new List<AchievItem>();

	public AchievsWindow()
	{
		IsOver = true;
	}

	protected override void OnStart()
	{
		base.OnStart();
		_sampleItem = GetChild<AchievItem>("item").gameObject;
	}

	private AchievItem GetItem(int idx)
	{
		AchievItem achievItem;
		if (idx >= _items.Count)
		{
			achievItem = Helper.Clone<AchievItem>(_sampleItem);
			achievItem.OnReward += OnReward;
			achievItem.OnReset += OnReset;
			_items.Add(achievItem);
		}
		else
		{
			achievItem = _items[idx];
		}
		return achievItem;
	}

	/// <summary>
	/// The server knows an objective by its place in the list.
	/// </summary>
	private void OnReward(ObjectivesModel objective)
	{
		Helper.DoComplexRequest("user/objectives/reward/" + DataStorage.UserObjectives.Objectives.IndexOf(objective), OnComplete);
	}

	private void OnReset(ObjectivesModel objective)
	{
		Helper.DoComplexRequest("user/objectives/reset/" + DataStorage.UserObjectives.Objectives.IndexOf(objective), OnComplete);
	}

	/// <summary>
	/// The answer holds the new objectives, resources and progress (points and reset time), and any
	/// rewarded equipment.
	/// </summary>
	private void OnComplete(utils.JSONNode answer)
	{
		DataStorage.UserObjectives.Update(answer["Objectives"]);
		DataStorage.UserRes.Update(answer["UserRes"]);
		DataStorage.UserProgress.Update(answer["UserProgress"]);
		utils.JSONArray inventory = answer.GetArray("Inventory");
		for (int i = 0; i < inventory.Count; i++)
		{
			DataStorage.UserInventory.Inventory.Add(UserData.UserEquip.FromJson(inventory[i]));
		}
		OnShow();
	}

	public override void OnShow()
	{
		base.OnShow();
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
		// The sample is shown while clones are made so they start active, then hidden again.
		_sampleItem.SetActive(value: true);
		int count = 0;
		if (DataStorage.UserObjectives.Objectives != null)
		{
			foreach (ObjectivesModel objective in DataStorage.UserObjectives.Objectives)
			{
				AchievItem item = GetItem(count);
				item.gameObject.SetActive(value: true);
				item.Setup(objective);
				_lastItem = item.gameObject;
				count++;
			}
		}
		for (int n = count; n < _items.Count; n++)
		{
			_items[n].gameObject.SetActive(value: false);
		}
		_sampleItem.SetActive(value: false);
	}

	private void Update()
	{
		Helper.ResizeScrollerContext(_lastItem, false);
	}
}
