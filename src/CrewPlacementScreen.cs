/*
 * Runs the pre-battle placement screen. OnStart caches the name, HP, division and reward widgets,
 * and OnShow fills them in. SetupTeam builds one roster item per team unit by reusing and cloning
 * the first placement button. The player drags units onto Cells through OnStartDrag. When the
 * start button is pressed, StartBattle puts each living unit whose roster item is still visible
 * into a free cell, hides the grid and raises OnStartBattle. Each frame, Update hides a roster
 * item while its unit's view is active on the field, and both StartBattle and HavePlacedUnits
 * depend on that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Flint/GUI/CrewPlacement")]
class CrewPlacementScreen : GuiScreen
{
    /// <summary>
    /// Number of preset buttons, named btn_buff0 to btn_buff2, that UpdateSelection toggles.
    /// </summary>
    const int NumPlacements = 3;

    /// <summary>
    /// FPS label found lazily in Update; _frameCount and _dt accumulate over a two-second window.
    /// </summary>
    private Text _fps;
    private int _frameCount;
    private float _dt;

    private Text _playerName;
    private Text _enemyName;
    private Text _playerHp;
    private Text _enemyHp;
    private Text _playerLevel;
    private Text _enemyLevel;
    private Image _playerIcon;
    private Image _enemyIcon;
    [HideInInspector]
    public PlacementCells Cells;
    /// <summary>
    /// Index of the selected preset. It starts at 1, so on the first show btn_buff1 is the hidden
    /// button.
    /// </summary>
    private int _curBuf = 1;
    /// <summary>
    /// In heap mode, index 0 is the sample button itself and later entries are its clones, one per
    /// team unit.
    /// </summary>
    private List<PlayerUnitItem> _units = new List<PlayerUnitItem>();
    private PlayerUnitItem _sample;

    private Image _reward;

    private Text _winRatingReward;
    private Text _winExpaReward;
    private Text _loseRatingReward;
    private Text _loseExpaReward;

    public System.Action OnStartBattle;
    public System.Action<int> OnChangePreset;

    protected override void OnStart()
    {
        base.OnStart();
        _playerName = GetChild<Text>("text_name");
        _enemyName = GetChild<Text>("text_enemy_name");

        // The variable is reused for both panels; they contain children with identical names, so
        // each lookup is scoped to its panel.
        var pp = GetChild<Image>("player_panel");

        _playerHp = Helper.GetChild<Text>(pp.gameObject, "txt_hp");
        _playerIcon = Helper.GetChild<Image>(pp.gameObject, "league");
        _playerLevel = Helper.GetChild<Text>(pp.gameObject, "text_level");

        pp = GetChild<Image>("enemy_panel");

        _enemyHp = Helper.GetChild<Text>(pp.gameObject, "txt_hp");
        _enemyIcon = Helper.GetChild<Image>(pp.gameObject, "league");
        _enemyLevel = Helper.GetChild<Text>(pp.gameObject, "text_level");

        _reward = GetChild<Image>("reward");

        _winRatingReward = GetChild<Text>("text_win_medals");
        _winExpaReward = GetChild<Text>("text_win_stars");
        _loseRatingReward = GetChild<Text>("text_lose_medals");
        _loseExpaReward = GetChild<Text>("text_lose_stars");
    }

    public override void OnShow()
    {
        base.OnShow();
        Cells.gameObject.SetActive(true);
        // Reapplies the remembered preset so the buff buttons match _curBuf every time the screen
        // opens.
        UpdateSelection(_curBuf);
        _playerName.text = DataStorage.UserInfo.Name;
        _enemyName.text = StaticData.Language.Get(_showTag);

        var div = DataStorage.Divisions[DataStorage.UserProgress.Division];
        _playerIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
        _playerLevel.text = StaticData.Language.Get(div.Name);
        // _showParam doubles as the enemy's division index; zero or less falls back to a fixed
        // league icon and an empty level text.
        if (_showParam > 0)
        {
            div = DataStorage.Divisions[_showParam];
            _enemyIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
            _enemyLevel.text = StaticData.Language.Get(div.Name);
        }
        else
        {
            _enemyIcon.sprite = ResourcesStorage.GetSprite("GUI/League/british");
            _enemyLevel.text = string.Empty;
        }

        // Reward labels appear only for a PvP crew. A missing WinRating or LoseRating key still
        // yields a bare "+", and the experience for a loss is always "0".
        _reward.gameObject.SetActive(BattleScreensManager.PvpCrew != null);
        if (BattleScreensManager.PvpCrew != null)
        {
            var r = BattleScreensManager.PvpCrew["Reward"];
            _winRatingReward.text = "+" + r.GetKey("WinRating", string.Empty);
            _loseRatingReward.text = "+" + r.GetKey("LoseRating", string.Empty);
            _winExpaReward.text = r.GetKey("Exp", string.Empty);
            _loseExpaReward.text = "0";
        }
    }

    /// <summary>
    /// Overrides the name and division shown by OnShow; dId must be a valid key into
    /// DataStorage.Divisions.
    /// </summary>
    public void SetEnemyName(string n, int dId)
    {
        _enemyName.text = n;

        var div = DataStorage.Divisions[dId];
        _enemyIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + div.Icon);
        _enemyLevel.text = StaticData.Language.Get(div.Name);
    }

    /// <summary>
    /// Hides the selected preset's button and shows the others; for example, sel 2 leaves btn_buff0
    /// and btn_buff1 visible and hides btn_buff2.
    /// </summary>
    private void UpdateSelection(int sel)
    {
        _curBuf = sel;
        for(int i = 0; i < NumPlacements; ++i)
            GetButton("btn_buff" + i).Obj.gameObject.SetActive(i != sel);
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_start")
        {
            // The screen command is built from the show tag and parameter, for example "battle pvp
            // 3", and placement runs after the switch.
            _manager.SwitchScreen("battle " + _showTag + " " + _showParam);
            StartBattle();
        }
        else if (btn.name.StartsWith("btn_buff"))
        {
            // The value Helper.Parse returns for the button name is used as the preset index.
            var p = Helper.Parse(btn.name);
            // OnChangePreset fires only when the preset actually changes; clicking the current
            // preset just refreshes the buttons.
            if (_curBuf != p && OnChangePreset != null)
            {
                OnChangePreset(p);
            }
            UpdateSelection(p);
        }
    }

    private void StartBattle()
    {
        Cells.gameObject.SetActive(false);

        foreach (var unit in _units)
        {
            // Skips dead units and units whose roster item is hidden, meaning their view is
            // already on the field.
            if (unit.gameObject.activeSelf && !unit.Unit.IsDead)
            {
                // Starts at a random player cell and probes forward one cell at a time, wrapping
                // around the whole field. On an 8x4 field, a busy cell 31 moves on to cell 0.
                var p = Cells.GetPlayerRandomPlace();
                while (Cells.IsCellBusy(p, unit.Unit.Model.Size))
                {
                    p = (p + 1) % (Cells.GameFieldWidth * Cells.GameFieldHeight);
                }

                // The view is activated before PlaceUnit so the unit appears in its new cell.
                unit.Unit.View.gameObject.SetActive(true);
                Cells.PlaceUnit(p, unit.Unit.Model.Size, unit.Unit.View);
            }
        }

        if (OnStartBattle != null)
            OnStartBattle();
    }

    public void SetupHp(int player, int enemy)
    {
        _playerHp.text = player.ToString();
        _enemyHp.text = enemy.ToString();
    }

    void Update()
    {
        // fps
        if (_fps == null)
        {
            _fps = Helper.GetChild<Text>(gameObject, "fps");
        }

        _frameCount++;
        _dt += Time.deltaTime;
        // Every two seconds the label is cleared and the frame count reset; subtracting 2 rather
        // than zeroing keeps the leftover time.
        if (_dt > 2.0f)
        {
            _fps.text = string.Empty;
            _frameCount = 0;
            _dt -= 2.0f;
        }

        foreach (var unit in _units)
        {
            // A roster item is visible exactly while its unit's view is hidden, so dragging a unit
            // onto the field removes its button on the next frame.
            unit.gameObject.SetActive(!unit.Unit.View.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Only in heap mode is the roster populated, with OnStartDrag attached to each item; otherwise
    /// the sample button is hidden and _units is left unchanged.
    /// </summary>
    public void SetupTeam(TeamController team)
    {
        _sample = GetChild<PlayerUnitItem>("btn_placement0");
        if (Cells.IsHeap)
        {
            _units.Add(_sample);
            int i = 0;
            foreach (var unit in team.GetUnit())
            {
                if (i >= _units.Count)
                {
                    var item = Helper.Clone<PlayerUnitItem>(_sample.gameObject, null);
                    _units.Add(item);
                }

                _units[i].Setup(unit);
                _units[i].OnDrag += OnStartDrag;
                ++i;
            }
        }
        else
        {
            _sample.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Dead units cannot be dragged; for others the view is shown and handed to Cells to follow the
    /// drag.
    /// </summary>
    private void OnStartDrag(UnitController unit)
    {
        if (unit.IsDead)
            return;

        unit.View.gameObject.SetActive(true);
        Cells.StartDrag(unit.View);
    }

    /// <summary>
    /// True as soon as any unit's view is active and Cells reports a cell index of zero or more for
    /// it.
    /// </summary>
    public bool HavePlacedUnits()
    {
        foreach (var unit in _units)
        {
            if (unit.Unit.View.gameObject.activeSelf && Cells.GetUnitCell(unit.Unit.View) >= 0)
            {
                return true;
            }
        }

        return false;
    }
}
