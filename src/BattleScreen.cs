/*
 * Drives the battle HUD. OnStart caches widgets and, in arena mode, clones one roster row per crew
 * member. Setup builds action buttons for hero abilities and supports. Each frame, Update
 * refreshes buttons, overhuds, rosters and the arena countdown, and turns mouse or single-touch
 * input into button presses, drags, target picks and move orders. ProcessSingleTouch runs while
 * the pointer is down and StopDrag on release; they share _pressedAction, _drag, _canSendMove and
 * the mover marker. Setup must run before Update reads _actionButtons and _numAbilities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD. _actionButtons holds the ability buttons first, then the supports. Support button i
/// is read at index i + _numAbilities, the count of ability buttons Setup added.
/// </summary>
class BattleScreen : GuiScreen
{
    readonly TeamInfoPanel _playerPanel = new TeamInfoPanel();
    readonly TeamInfoPanel _enemyPanel = new TeamInfoPanel();
    readonly List<BattleActionButton> _actionButtons = new List<BattleActionButton>();
    private const int NumSupports = 5;
    private const int NumAbilities = 3;
    int _numAbilities;

    /// <summary>
    /// Number of the selected support among the support buttons, not an _actionButtons index, or -1
    /// when none is selected.
    /// </summary>
    int _selSupport = -1;
    /// <summary>
    /// Index into _actionButtons of the button being held, or -1. While it is set, new presses are
    /// not searched for and the camera stays locked.
    /// </summary>
    int _pressedAction = -1;

    readonly List<ArenaPlayerItem> _player = new List<ArenaPlayerItem>();
    readonly List<ArenaPlayerItem> _enemy = new List<ArenaPlayerItem>();

    /// <summary>
    /// Set once a held button is dragged off its collider. ProcessSingleTouch ignores input until
    /// StopDrag clears it.
    /// </summary>
    bool _drag;
    /// <summary>
    /// Previous mouse position, used to build a per-frame delta for mouse input the way touch input
    /// supplies deltaPosition.
    /// </summary>
    Vector2 _lastTouchPos;

    Text _fps;
    Text _playerName;
    Text _enemyName;
    Text _playerLevel;
    Text _enemyLevel;
    Image _playerIcon;
    Image _enemyIcon;
    Image _reward;
    Text _winRatingReward;
    Text _winExpaReward;
    Text _loseRatingReward;
    Text _loseExpaReward;

    public BattleController Controller { get; set; }

    BattleCamera _camera;
    public Material Grayscale;
    public GameObject SingleNode;
    public GameObject ArenaNode;

    protected override void OnStart()
    {
        base.OnStart();
        _playerPanel.Init(Helper.GetChild<Transform>(gameObject, "player_panel"));
        _enemyPanel.Init(Helper.GetChild<Transform>(gameObject, "enemy_panel"));

        _playerName = GetChild<Text>("text_name");
        _enemyName = GetChild<Text>("text_enemy_name");

        var panel = GetChild<Image>("player_panel");
        _playerIcon = Helper.GetChild<Image>(panel.gameObject, "league");
        _playerLevel = Helper.GetChild<Text>(panel.gameObject, "text_level");

        panel = GetChild<Image>("enemy_panel");
        _enemyIcon = Helper.GetChild<Image>(panel.gameObject, "league");
        _enemyLevel = Helper.GetChild<Text>(panel.gameObject, "text_level");

        _reward = GetChild<Image>("reward");
        _winRatingReward = GetChild<Text>("text_win_medals");
        _winExpaReward = GetChild<Text>("text_win_stars");
        _loseRatingReward = GetChild<Text>("text_lose_medals");
        _loseExpaReward = GetChild<Text>("text_lose_stars");

        if (BattleScreensManager.Arena != null)
        {
            SingleNode.SetActive(false);
            ArenaNode.SetActive(true);
            _player.Add(GetChild<ArenaPlayerItem>("player"));
            // Row 0 is the existing child, and each further crew entry clones it, so the row count
            // follows the length of the team array.
            var list = BattleScreensManager.Arena.GetArray("team0");
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                    _player.Add(Helper.Clone<ArenaPlayerItem>(_player[0].gameObject, null));
                _player[i].SetupName(list[i]);
            }
            _enemy.Add(GetChild<ArenaPlayerItem>("enemy"));
            list = BattleScreensManager.Arena.GetArray("team1");
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                    _enemy.Add(Helper.Clone<ArenaPlayerItem>(_enemy[0].gameObject, null));
                _enemy[i].SetupName(list[i]);
            }

            // The timer is only looked up in arena mode; Update reads it only when Arena is set.
            _timer = GetChild<Text>("txt_timer");
            _timer.enabled = true;
        }

        // The template overhud stays hidden until CreateOverhuds reuses it as entry 0.
        _overhudSample = GetChild<UnitOverHud>("overhud");
        _overhudSample.gameObject.SetActive(false);

        _camera = Camera.main.GetComponent<BattleCamera>();
    }

    GameObject _mover;

    public void Setup(GameObject mover)
    {
        _mover = mover;

        // setup abilities first
        var abilities = 0;
        // Ability slots are checked in order, and the ones found are packed into consecutive
        // buttons. With slots 0 and 2 active, slot 2's ability goes on btn_ability1 and
        // btn_ability2 is hidden.
        if (Controller.Hero != null)
        {
            for (var i = 0; i < NumAbilities; i++)
            {
                var ability = Controller.Hero.GetActiveAbility(i);
                if (ability != null)
                {
                    var btn = new BattleActionButton(GetButton("btn_ability" + abilities), ability, Controller.Hero);
                    _actionButtons.Add(btn);
                    ++abilities;
                }
            }

            // The screen is switched on only while the hero portrait is set, then returned to its
            // previous active state.
            var wasActive = gameObject.activeSelf;
            if (!wasActive)
                gameObject.SetActive(true); // ui is inactive
            var icon = GetChild<Image>("ability");
            icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + Controller.Hero.Model.Prefub + "_battle");
            icon.SetNativeSize();
            if (!wasActive)
                gameObject.SetActive(false);
        }
        // Ability buttons without an ability are hidden, and the supports follow the ones added.
        for (var i = abilities; i < NumAbilities; i++)
            GetButton("btn_ability" + i).Obj.gameObject.SetActive(false);
        _numAbilities = abilities;

        var supports = Controller.SupportCount;
        // Supports are appended after the abilities. With 2 abilities and 3 supports,
        // _actionButtons has 5 entries and support 1 sits at index 3; btn_support3 and
        // btn_support4 are hidden.
        for (var i = 0; i < NumSupports; i++)
        {
            var obj = GetButton("btn_support" + i);
            obj.Obj.gameObject.SetActive(i < supports);
            if (i < supports)
            {
                var support = Controller.GetSupport(i);
                var btn = new BattleActionButton(obj, support, null);
                _actionButtons.Add(btn);
            }
        }
    }

    UnitOverHud _overhudSample;
    readonly List<UnitOverHud> _overhuds = new List<UnitOverHud>();

    /// <summary>
    /// Called from Update while _overhuds is empty. The template becomes entry 0, and clones are
    /// added as needed so that player units and then enemy units each get one. The list ends with
    /// at least one entry even for empty teams.
    /// </summary>
    void CreateOverhuds()
    {
        _overhuds.Add(_overhudSample);
        _overhuds[0].gameObject.SetActive(true);

        var i = 0;
        // assign existing team to the screen
        foreach (var unit in Controller.PlayerTeam.GetUnit())
        {
            if (i >= _overhuds.Count)
            {
                var o = Helper.Clone<UnitOverHud>(_overhuds[0].gameObject, null);
                _overhuds.Add(o);
            }
            _overhuds[i].Setup(Controller, unit);
            ++i;
        }

        foreach (var unit in Controller.EnemyTeam.GetUnit())
        {
            if (i >= _overhuds.Count)
            {
                var o = Helper.Clone<UnitOverHud>(_overhuds[0].gameObject, null);
                _overhuds.Add(o);
            }
            _overhuds[i].Setup(Controller, unit);
            ++i;
        }
    }

    /// <summary>
    /// Hides the ability buttons Setup added, then refills them in order with as many active
    /// abilities.
    /// </summary>
    public void UpdateHero(BattleController controller)
    {
        for (var i = 0; i < _numAbilities; i++)
            _actionButtons[i].SetActive(false);
        int j = 0;
        // Active abilities beyond _numAbilities are ignored. If the hero now has fewer active
        // abilities, the remaining buttons stay hidden.
        for (var i = 0; i < controller.Hero.Abilities.Count; i++)
            if (j < _numAbilities && controller.Hero.Abilities[i].IsActive)
            {
                _actionButtons[j].SetAction(controller.Hero.Abilities[i], controller.Hero);
                _actionButtons[j].SetActive(true);
                ++j;
            }
    }

    public override void OnShow()
    {
        base.OnShow();
        _selSupport = -1;

        // The exit button shows only when the tutorial reports no next action, either null or
        // empty.
        GetButton("btn_exit").Obj.gameObject
            .SetActive(string.IsNullOrEmpty(Tutorial.Instance.GetNextAction()));

        _playerName.text = DataStorage.UserInfo.Name;
        _enemyName.text = StaticData.Language.Get(_showTag);
        var division = DataStorage.Divisions[DataStorage.UserProgress.Division];
        _playerIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
        _playerLevel.text = StaticData.Language.Get(division.Name);
        // A _showParam of zero or less shows a fixed league icon with no level text; otherwise it
        // indexes DataStorage.Divisions.
        if (_showParam <= 0)
        {
            _enemyIcon.sprite = ResourcesStorage.GetSprite("GUI/League/british");
            _enemyLevel.text = string.Empty;
        }
        else
        {
            division = DataStorage.Divisions[_showParam];
            _enemyIcon.sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
            _enemyLevel.text = StaticData.Language.Get(division.Name);
        }

        // The reward panel appears only for a pvp crew. The lose experience is always shown as 0.
        _reward.gameObject.SetActive(BattleScreensManager.PvpCrew != null);
        if (BattleScreensManager.PvpCrew != null)
        {
            var reward = BattleScreensManager.PvpCrew["Reward"];
            _winRatingReward.text = "+" + reward.GetKey("WinRating");
            _loseRatingReward.text = "+" + reward.GetKey("LoseRating");
            _winExpaReward.text = reward.GetKey("Exp");
            _loseExpaReward.text = "0";
        }
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_exit")
            MessagesController.ShowConfirm(StaticData.Language.Get("defeat_confirm"), Controller.Defeat);
        else if (btn.name.StartsWith("btn_ability"))
        {
            // The number parsed from the name is used directly as an _actionButtons index, since
            // abilities come first. Drag actions are not fired here; ProcessSingleTouch raises
            // OnActionDrag for them.
            var buttonIndex = Helper.Parse(btn.name);
            if (!_actionButtons[buttonIndex].IsDrag)
                OnActionClick(_actionButtons[buttonIndex].Action);
        }
        else if (btn.name.StartsWith("btn_support"))
        {
            var buttonIndex = Helper.Parse(btn.name);
            // Support buttons are offset by _numAbilities. Clicking the already selected support,
            // or a drag support, clears the selection; otherwise that support becomes selected.
            if (buttonIndex != _selSupport && !_actionButtons[buttonIndex + _numAbilities].IsDrag)
                _selSupport = buttonIndex;
            else
                _selSupport = -1;
        }
        else
            base.OnBtnClick(btn);
    }

    /// <summary>
    /// These callbacks are invoked directly, so they must be assigned before the screen receives
    /// input.
    /// </summary>
    public Action<IBattleAction> OnActionClick;
    public Action<IBattleAction> OnActionDrag;
    public Action<UnitView, SupportController> OnSelectTarget;

    public void SetPlayerHealth(int val)
    {
        _playerPanel.UpdateHealth(val);
    }

    public void SetEnemyHealth(int val)
    {
        _enemyPanel.UpdateHealth(val);
    }

    private bool _canSendMove;
    private int _frameCount;
    private float _dt;

    private void Update()
    {
        if (_overhuds.Count == 0)
            CreateOverhuds();

        if (_fps == null)
            _fps = Helper.GetChild<Text>(gameObject, "fps");
        // Frames and time are accumulated over windows longer than 2 seconds. Any time past 2
        // seconds is carried into the next window.
        ++_frameCount;
        _dt += Time.deltaTime;
        if (_dt > 2.0f)
        {
            var fps = _frameCount / _dt;
            _fps.text = string.Empty;
            _frameCount = 0;
            _dt -= 2.0f;
        }

        // Every button is updated each frame. Only support buttons, at or past _numAbilities, get
        // a selection tint, when index - _numAbilities equals _selSupport.
        for (var index = 0; index < _actionButtons.Count; index++)
        {
            var button = _actionButtons[index];
            button.Update(Grayscale);
            if (index < _numAbilities)
                continue;
            button.SetSelection(index - _numAbilities == _selSupport);
        }

        // The value -1 means idle. A positive value counts down and hides the mover when it drops
        // below zero; the -0.5 threshold separates idle from running.
        if (_hideMoverTimer > -0.5f)
        {
            _hideMoverTimer -= Time.deltaTime;
            if (_hideMoverTimer < 0)
            {
                _hideMoverTimer = -1;
                _mover.SetActive(false);
            }
        }

        if (!Input.touchSupported)
        {
            // With a mouse, a fresh press starts processing, and a held button keeps being
            // processed so that a drag can be detected. The delta is the previous position minus
            // the current one.
            if (Input.GetMouseButtonDown(0) || ((_pressedAction >= 0) && Input.GetMouseButton(0)))
                ProcessSingleTouch(Input.mousePosition, _lastTouchPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y));
            _lastTouchPos = Input.mousePosition;
            if (Input.GetMouseButtonUp(0))
                StopDrag(Input.mousePosition);
        }
        else if (Input.touches.Length > 0)
        {
            // Multi-touch frames are ignored. On frames without touches, StopDrag runs using
            // Input.mousePosition as the release point.
            if (Input.touches.Length == 1)
                ProcessSingleTouch(Input.touches[0].position, Input.touches[0].deltaPosition);
        }
        else
            StopDrag(Input.mousePosition);

        // Rows are matched to units by crew id, and a missing unit leaves the row unchanged.
        foreach (var item in _player)
        {
            item.DoUpdate(Controller.PlayerTeam.GetUnitByCrewId(item.CrewId));
        }
        foreach (var item in _enemy)
        {
            item.DoUpdate(Controller.EnemyTeam.GetUnitByCrewId(item.CrewId));
        }

        if (BattleScreensManager.Arena != null && _timer.enabled)
        {
            // Counts down 20 past ArenaStartTimer; with a start of 1000 and a current stamp of
            // 1005 it shows 15. Once the time is reached, the timer is disabled and not shown
            // again.
            if (BattleScreensManager.ArenaStartTimer + 20 > UnixTimeStamp.TimeStamp)
            {
                _timer.text = ((20 + BattleScreensManager.ArenaStartTimer) - UnixTimeStamp.TimeStamp).ToString();
            }
            else
                _timer.enabled = false;
        }
    }

    /// <summary>
    /// A held button is simply released and the camera unlocked. Otherwise, if the camera was not
    /// dragged, the tap was marked movable and this screen is current, a ray is cast. Hitting a
    /// non-unit places the mover there for 2 seconds, and a second tap near a visible mover sends
    /// UserMoveTo. _canSendMove is cleared on every exit.
    /// </summary>
    void StopDrag(Vector2 pos)
    {
        _drag = false;
        if (_pressedAction >= 0)
        {
            _pressedAction = -1;
            _camera.DragEnabled = true;
        }
        else if (!_camera.IsDragged() && _canSendMove && _manager.GetCurScreen() == this)
        {
            var ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                var unit = hit.collider.gameObject.GetComponent<UnitView>();
                if (unit == null)
                {
                    if (_hideMoverTimer > 0)
                    {
                        // A squared distance under 1.5 means the hit point lies within about 1.22
                        // units of the marker.
                        if ((_mover.transform.position - hit.point).sqrMagnitude < 1.5f)
                        {
                            Controller.UserMoveTo(_mover.transform.position);
                            _mover.SetActive(false);
                            _hideMoverTimer = -1;
                            _canSendMove = false;
                            return;
                        }
                    }
                    _mover.transform.position = hit.point;
                    _mover.SetActive(true);
                    _hideMoverTimer = 2; // sec
                }
            }
        }
        _canSendMove = false;
    }

    float _hideMoverTimer = -1;

    void ProcessSingleTouch(Vector2 pos, Vector2 delta)
    {
        if (_drag)
            return;

        if (_pressedAction < 0)
        {
            for (var i = 0; i < _actionButtons.Count; i++)
            {
                if (_actionButtons[i].ProcessSingleTouch(pos))
                {
                    // button pressed; lock the camera
                    Camera.main.GetComponent<BattleCamera>().DragEnabled = false;
                    // Later calls skip this search while _pressedAction is set and only check
                    // whether the pointer left the button.
                    _pressedAction = i;
                }
                else
                    _canSendMove = !_actionButtons[i].IsPointerOver(pos);
            }
        }
        else
        {
            // have touch - is it drag?
            if (delta.sqrMagnitude > 0.0f && !_actionButtons[_pressedAction].ProcessSingleTouch(pos))
            {
                // Moving off the collider, or onto a button that is now disabled, starts a drag.
                // OnActionDrag fires only for telegraph actions, but _drag is set either way and
                // blocks further processing until StopDrag.
                if (_actionButtons[_pressedAction].IsDrag)
                    OnActionDrag(_actionButtons[_pressedAction].Action);
                _drag = true;
            }
        }

        // With no button held, a ray picks units. Without a selected support, OnSelectTarget gets
        // null and the tap cannot become a move. With one, it gets that support's action as a
        // SupportController and the selection clears. Hitting a non-unit lets the release place
        // the mover.
        if (!_drag && _pressedAction < 0)
        {
            var ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                var unit = hit.collider.gameObject.GetComponent<UnitView>();
                if (unit != null)
                {
                    if (_selSupport < 0)
                    {
                        _canSendMove = false;
                        OnSelectTarget(unit, null);
                    }
                    else
                    {
                        OnSelectTarget(unit, _actionButtons[_selSupport + _numAbilities].Action as SupportController);
                        _selSupport = -1;
                    }
                }
                else
                    _canSendMove = true;
            }
        }
    }

    /// <summary>
    /// Assigned only in arena mode by OnStart.
    /// </summary>
    private Text _timer;
}
