/*
 * Overlay screen listing both teams' units with their damage, taken from Controller. On each show,
 * each team is sorted and its total damage computed. One CrewResultItem per non-spawned unit is
 * then filled, reusing earlier clones and hiding surplus rows. Update resizes each scroller to its
 * last row every frame.
 */
using System.Collections.Generic;
using UnityEngine;

class ParamsScreen : GuiScreen
{
	private GameObject _samplePlayerItem;
    private GameObject _lastPlayerItem;
	private GameObject _sampleEnemyItem;
    private GameObject _lastEnemyItem;
	private readonly List<CrewResultItem> _playerItems = new List<CrewResultItem>();
    private readonly List<CrewResultItem> _enemyItems = new List<CrewResultItem>();

    public ParamsScreen()
	{
		IsOver = true;
	}

	/// <summary>
	/// Must be set before the screen is shown, since OnShow reads both teams from it.
	/// </summary>
	public BattleController Controller { get; set; }

	protected override void OnStart()
	{
		base.OnStart();

        // The sample rows are hidden and serve only as templates for the clones.
        _samplePlayerItem = GetChild<CrewResultItem>("player_item").gameObject;
		_samplePlayerItem.SetActive(false);
        _sampleEnemyItem = GetChild<CrewResultItem>("enemy_item").gameObject;
		_sampleEnemyItem.SetActive(false);
	}

	public override void OnShow()
	{
		base.OnShow();
		ShowPlayerCrew();
		ShowEnemyCrew();
	}

    private void ShowPlayerCrew()
	{
        Controller.PlayerTeam.SortUnits();
        int damage = Controller.PlayerTeam.DoesDamage();

		var i = 0;

        // The sample is activated only while rows are cloned from it and deactivated afterwards.
        _samplePlayerItem.SetActive(true);
		foreach (var unit in Controller.PlayerTeam.GetUnit())
		{
            // Spawned units are left out, so i counts only the rows actually listed.
            if (unit.IsSpawned)
                continue;

			CrewResultItem item;
			if (i >= _playerItems.Count)
			{
				item = Helper.Clone<CrewResultItem>(_samplePlayerItem, null);
				_playerItems.Add(item);
			}
			else
			{
				item = _playerItems[i];
			}

            // Remembers the last filled row so Update can size the scroller content to it.
            _lastPlayerItem = item.gameObject;
			item.gameObject.SetActive(true);

            item.Setup(unit, damage);
            ++i;
		}
        _samplePlayerItem.SetActive(false);

        // Hides pooled rows beyond the current count; for example, five old rows and three units
        // now hide rows 3 and 4.
        for (; i < _playerItems.Count; ++i)
        {
            _playerItems[i].gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Same steps as ShowPlayerCrew, using the enemy team, sample and pool.
    /// </summary>
    private void ShowEnemyCrew()
	{
        Controller.EnemyTeam.SortUnits();
        int damage = Controller.EnemyTeam.DoesDamage();

        _sampleEnemyItem.SetActive(true);
		int i = 0;
        foreach (var unit in Controller.EnemyTeam.GetUnit())
		{
            if (unit.IsSpawned)
                continue;

			CrewResultItem item;
            if (i >= _enemyItems.Count)
			{
                item = Helper.Clone<CrewResultItem>(_sampleEnemyItem, null);
                _enemyItems.Add(item);
			}
			else
			{
                item = _enemyItems[i];
			}

            _lastEnemyItem = item.gameObject;
			item.gameObject.SetActive(true);

            item.Setup(unit, damage);
            ++i;
		}
        _sampleEnemyItem.SetActive(false);

        for (; i < _enemyItems.Count; ++i)
		{
            _enemyItems[i].gameObject.SetActive(false);
		}
	}

    void Update()
    {
        Helper.ResizeScrollerContext(_lastPlayerItem, false);
        Helper.ResizeScrollerContext(_lastEnemyItem, false);
    }
}
