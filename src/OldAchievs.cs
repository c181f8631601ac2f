/*
 * Lists achievements in one scroll list of pooled rows cloned from a sample row. Completed user
 * achievements come first, then open ones, then catalog achievements the player has no record of,
 * in descending ID order. Claiming a reward sends the reward command and rebuilds the whole list
 * through OnShow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class OldAchievs : GuiScreen
{
	private GameObject _sampleItem;
	private GameObject _lastItem;
	private readonly List<OldAchievItem> _items = new List<OldAchievItem>();

	public OldAchievs()
	{
		IsOver = true;
	}

	protected override void OnStart()
	{
		base.OnStart();
		_sampleItem = GetChild<OldAchievItem>("item").gameObject;
	}

	/// <summary>
	/// Returns the pooled row at idx, cloning a new one when the pool is too short; new rows get
	/// the reward handler once, when created.
	/// </summary>
	private OldAchievItem GetItem(int idx)
	{
		OldAchievItem oldAchievItem;
		if (idx >= _items.Count)
		{
			oldAchievItem = Helper.Clone<OldAchievItem>(_sampleItem);
			oldAchievItem.OnReward += OnReward;
			_items.Add(oldAchievItem);
		}
		else
		{
			oldAchievItem = _items[idx];
		}
		return oldAchievItem;
	}

	private void OnReward(UserData.UserAchiev userAchiev)
	{
		new CmdAchievReward(userAchiev).DoIt();
		OnShow();
	}

	public override void OnShow()
	{
		base.OnShow();
		// Turns off map dragging so scrolling the list does not move the camera.
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
		_sampleItem.SetActive(value: true);
		int doneCount = 0;
		int count = 0;
		if (DataStorage.UserAchievs.Achievs != null)
		{
			IEnumerable<UserData.UserAchiev> achievs = from x in DataStorage.UserAchievs.Achievs
				where x.Done
				select x;
			foreach (UserData.UserAchiev doneAchiev in achievs)
			{
				OldAchievItem doneItem = GetItem(count);
				doneItem.Setup(count + 1, doneAchiev);
				count++;
			}
			// Numbering starts again after the done rows: with three done, the first open row is
			// numbered 1.
			doneCount = count;
			achievs = from x in DataStorage.UserAchievs.Achievs
				where !x.Done
				select x;
			foreach (UserData.UserAchiev openAchiev in achievs)
			{
				OldAchievItem openItem = GetItem(count);
				openItem.Setup(count + 1 - doneCount, openAchiev);
				openItem.gameObject.SetActive(value: true);
				_lastItem = openItem.gameObject;
				count++;
			}
		}
		List<AchievModel> list = DataStorage.Achievements.Values.ToList();
		// Sorts by descending ID, e.g. IDs 2, 9 and 5 become 9, 5, 2.
		list.Sort((AchievModel x, AchievModel y) => y.ID - x.ID);
		foreach (AchievModel achiev in list)
		{
			// Skips catalog entries the player already has a record for, so none appears twice.
			if (DataStorage.UserAchievs.Achievs != null && DataStorage.UserAchievs.Achievs.FirstOrDefault((UserData.UserAchiev x) => x.Achievement == achiev.ID) != null)
			{
				continue;
			}
			OldAchievItem modelItem = GetItem(count);
			modelItem.Setup(count + 1 - doneCount, achiev);
			modelItem.gameObject.SetActive(value: true);
			_lastItem = modelItem.gameObject;
			count++;
		}
		// Hides pooled rows that this rebuild did not use.
		for (int n = count; n < _items.Count; n++)
		{
			_items[n].gameObject.SetActive(value: false);
		}
		_sampleItem.SetActive(value: false);
	}

	private void Update()
	{
		// Sizes the scroll area to the last open or catalog row each frame; done rows never set
		// it.
		Helper.ResizeScrollerContext(_lastItem, false);
	}
}
