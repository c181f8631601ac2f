/*
 * Runs one battle scene from setup to result. OnStart sizes the placement grid, builds the
 * placement, battle and result screens, and wires their events to one shared BattleController.
 * OnUpdate waits until DataLoader reports loaded. It then uses the static Arena, PvpCrew and
 * AdventureId fields to either search for an opponent, start an adventure, or call LoadBattle,
 * which builds BattleData through GetBattleData and hands it to the controller together with the
 * cells. Button taps and drags on the battle screen create telegraphs, whose Apply or Cancel
 * events fire or discard the action. When the controller reports a finish, a finish command is
 * sent, and its answer leads either to a chest show or to the result screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using UserData;
using utils;

[System.Serializable]
class BattleScreensManager : ScreenManager
{
    /// <summary>
    /// Created with the field and shared by every screen and telegraph set up below. DoCleanup sets
    /// it to null, which is why FixedUpdate checks it.
    /// </summary>
    private BattleController _controller = new BattleController();

    /// <summary>
    /// OnUpdate copies this into Time.timeScale every frame, so any other change to the global time
    /// scale lasts at most one frame.
    /// </summary>
    [Range(0.1f, 2.0f)]
    public float TimeScale = 1.0f;
    public AudioSource Music;
    public GameObject MoveArrow;

    private BattleScreen _battleScreen;
    private ResultScreen _resultScreen;
    private ResultArena _resultArena;
    private CrewPlacementScreen _placement;
    private BoxCollider2D _rotater;
    private BoxCollider2D _zoomer;
    private BattleCamera _camera;
    /// <summary>
    /// Set in OnStart to true only when data was not yet loaded at that moment. An adventure
    /// reaching OnUpdate with this still true sends CmdAdventureStart instead of loading the
    /// battle.
    /// </summary>
    bool _needStartAdv = true;
    /// <summary>
    /// Makes the setup branch in OnUpdate run exactly once, on the first frame that
    /// DataLoader.IsLoaded is true.
    /// </summary>
    bool _waitLoading = true;
    /// <summary>
    /// Static, so these values outlive the scene. UserShip is an index into
    /// DataStorage.UserShips.Ships, and OnFoundOpponent overwrites PvpCrew and Arena.
    /// </summary>
    public static int UserShip;
    public static JSONNode PvpCrew;
    public static string BattleMode;
    public static JSONNode Arena;
    public static int ArenaStartTimer;

    /// <summary>
    /// Pointer position from the previous frame of a rotate or zoom drag. It is reset after each
    /// step, so every step uses only that frame's movement.
    /// </summary>
    Vector2 _startRotaterPos;
    bool _doRotate;
    bool _doZoom;
    CameraRotate _rotCamera;
    CameraZoom _zoomCamera;
    Image _rotateArrows;
    Image _zoomArrows;
    GameObject _mover;
    PlacementCells _cells;
    /// <summary>
    /// Outcome stored by the controller's OnFinish handler and read when the result screen is
    /// chosen.
    /// </summary>
    bool _battleResult;

    /// <summary>
    /// An AdventureId of 0, with no PvpCrew and no Arena, makes OnUpdate search for a pvp opponent.
    /// An id of 24 gets the smaller placement grid.
    /// </summary>
    public static int AdventureId = 1;
    public static AdvStars AdventureStars = AdvStars.First;

    protected override void OnStart()
    {
        base.OnStart();

        FxSwitcher.NumSfxes = 0;

        _rotater = gameObject.GetChild<BoxCollider2D>("rotater");
        _zoomer = gameObject.GetChild<BoxCollider2D>("zoom");

        _cells = FindObjectOfType<PlacementCells>();

        // Regular adventures get Init(28, 20, 28). Arena, pvp and adventure 24 get Init(20, 12,
        // 4).
        if (Arena == null && PvpCrew == null && AdventureId != 24)
        {
            _cells.Init(28, 20, 28);
        }
        else
        {
            _cells.Init(20, 12, 4);
        }

        // CreateScreen fills _placement as a side effect, and the subscriptions below rely on
        // that. The cells stay hidden until placement needs them.
        CreateScreen("placement");
        _placement.OnStartBattle += StartBattle;
        _placement.OnChangePreset += OnChangePreset;
        _placement.Cells = _cells;
        _placement.Cells.gameObject.SetActive(false);

        CreateScreen("battle");
        CreateScreen("result");
        // Stores the outcome first, because OnResultReseive reads it, and then sends the finish
        // command tagged with the BattleMode that LoadBattle set.
        _controller.OnFinish += IsWin =>
        {
            _battleResult = IsWin;
            new CmdBattleFinish(BattleMode, OnResultReseive).DoIt();
        };

        _camera = Camera.main.GetComponent<BattleCamera>();
        _rotCamera = _camera.GetComponent<CameraRotate>();
        _rotateArrows = _rotater.gameObject.GetChild<Image>("pic_arrow_up");
        _zoomCamera = _camera.GetComponent<CameraZoom>();
        _zoomArrows = _zoomer.gameObject.GetChild<Image>("pic_arrow_up");

        Music.volume = 0.5f;
        if (Options.Instance.MusicOn)
        {
            Music.Play();
        }

        // With sounds off, every AudioSource not named "Music" is disabled. LoadBattle repeats
        // this for the sources present after the controller loads.
        if (!Options.Instance.SoundsOn)
        {
            var sounds = FindObjectsOfType<AudioSource>();
            foreach (var sound in sounds)
            {
                if (sound.name != "Music")
                {
                    sound.enabled = false;
                }
            }
        }

        _needStartAdv = !DataLoader.IsLoaded;
        _mover = Instantiate(MoveArrow);
        _mover.SetActive(false);
    }

    /// <summary>
    /// Hands the server answer to the result screen. If the cells hold a chest, its show plays
    /// first, and OnUpdate switches to the result once IsShowFinished returns true. Otherwise the
    /// result screen is shown at once.
    /// </summary>
    void OnResultReseive(JSONNode answer)
    {
        _resultScreen.Answer = answer;
        if (_cells.Chest != null)
        {
            _cells.Chest.StartShow(_battleResult);
        }
        else
        {
            SwitchScreen(_battleResult ? "result win" : "result lose");
        }
    }

    void OnChangePreset(int sel)
    {
        _controller.PlayerTeam.ChangePreset(sel);
    }
    
    /// <summary>
    /// Uses the given sample, or the one from ResourcesStorage. Known screen names are cloned under
    /// this transform, their typed reference is cached, and the controller and events are wired in.
    /// The screen is registered under its name. Unknown names, or a missing sample, fall through to
    /// the base implementation.
    /// </summary>
    protected override GuiScreen CreateScreen(string screenName, GameObject sample = null)
    {
        GuiScreen screen = null;

        if (sample == null)
        {
            sample = ResourcesStorage.GetScreen(screenName);
        }

        if (sample != null)
        {
            if (screenName == "battle")
            {
                _battleScreen = sample.Clone<BattleScreen>(transform);
                if (_battleScreen != null)
                {
                    _battleScreen.OnActionClick += OnActionClick;
                    _battleScreen.OnActionDrag += OnActionDrag;
                    _battleScreen.OnSelectTarget += OnSelectTarget;
                    _battleScreen.Controller = _controller;
                    screen = _battleScreen;
                }
            }

            if (screenName == "spoken_head")
            {
                var win = sample.Clone<SpokenHead>(transform);
                if (win != null)
                {
                    win.Controller = _controller;
                    screen = win;
                }
            }

            if (screenName == "loading")
            {
                screen = sample.Clone<LoadingBattle>(transform);
            }

            if (screenName == "result")
            {
                _resultScreen = sample.Clone<ResultScreen>(transform);
                _resultScreen.Controller = _controller;
                screen = _resultScreen;
            }

            if (screenName == "placement")
            {
                screen = _placement = sample.Clone<CrewPlacementScreen>(transform);
            }

            if (screenName == "arena_result")
            {
                screen = _resultArena = sample.Clone<ResultArena>(transform);
                _resultArena.Controller = _controller;
            }
        }

        if (screen != null)
        {
            screen.name = screenName;
            Add(screenName, screen);
            return screen;
        }

        return base.CreateScreen(screenName, sample);
    }

    /// <summary>
    /// Takes the ship at index UserShip and gathers the crew whose UserShip matches that ship's ID.
    /// </summary>
    void FillUserCrew(BattleData bd)
    {
        bd.UserShip = DataStorage.UserShips.Ships[UserShip];
        bd.UserCrew = new List<UserCrew>();
        foreach(var c in DataStorage.UserCrew.Crew)
        {
            if (c.UserShip == bd.UserShip.ID)
            {
                bd.UserCrew.Add(c);

                // For a Unit crew member whose model is a Hero, the battle screen's "ability"
                // image gets the sprite at "GUI/UnitsPortraits/<Prefub>_battle". The screen is
                // made visible around the change and hidden again afterwards.
                if (c.Type == CrewType.Unit)
                {
                    var userUnit = DataStorage.UserUnits.Units.Find(x => x.ID == c.CrewID);
                    var unitModel = DataStorage.Units[userUnit.Unit];
                    if (unitModel.UnitType == UnitType.Hero)
                    {
                        _battleScreen.Visible = true;
                        var img = _battleScreen.GetChild<Image>("ability");
                        img.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + unitModel.Prefub + "_battle");
                        img.SetNativeSize();
                        _battleScreen.Visible = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each "Crew" entry becomes a Unit member; a missing Position reads as -1 and the other fields
    /// default to 0. Each "Support" entry is a bare integer unit id and becomes a Support member
    /// with Position -1. The enemy ship comes from Ship, ShipLevel and ShipSkin.
    /// </summary>
    void FillPvpCrew(BattleData bd)
    {
        bd.PvpCrew = new List<PvpCrewModel>();

        var arr = PvpCrew.GetArray("Crew");
        for (int i = 0; i < arr.Count; ++i)
        {
            var crew = new PvpCrewModel();
            crew.ID = arr[i].GetInt("CrewID", 0);
            crew.Unit = arr[i].GetInt("UnitID", 0);
            crew.Type = CrewType.Unit;
            crew.Position = arr[i].GetInt("Position", -1);
            crew.MainHand = arr[i].GetInt("MainHand", 0);
            crew.OffHand = arr[i].GetInt("OffHand", 0);
            crew.Cloth = arr[i].GetInt("Cloth", 0);
            bd.PvpCrew.Add(crew);
        }

        arr = PvpCrew.GetArray("Support");
        for (int i = 0; i < arr.Count; ++i)
        {
            var crew = new PvpCrewModel();
            crew.CrewID = 0;
            crew.Unit = arr[i].AsInt;
            crew.Type = CrewType.Support;
            crew.Position = -1;
            bd.PvpCrew.Add(crew);
        }

        bd.EnemyShip = new UserShip();
        bd.EnemyShip.Ship = PvpCrew.GetInt("Ship", 0);
        bd.EnemyShip.Level = PvpCrew.GetInt("ShipLevel", 0);
        bd.EnemyShip.SkinAvatar = PvpCrew.GetInt("ShipSkin", 0);
    }

    /// <summary>
    /// Keeps only the crew rows whose adventure and star level both match the static selection. The
    /// enemy ship's avatar and level come from the skin the adventure names.
    /// </summary>
    void FillAdventureCrew(BattleData bd)
    {
        var enemyAdventure = DataStorage.Adventures[AdventureId];
        bd.AdvCrew = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == AdventureId && x.Stars == AdventureStars).ToList();
        bd.EnemyShip = new UserShip();
        var skin = DataStorage.ShipsSkins[enemyAdventure.ShipSkinID];
        bd.EnemyShip.SkinAvatar = skin.Avatar;
        bd.EnemyShip.Level = skin.Level;
    }

    /// <summary>
    /// Picks the other of the first two ships as the enemy: UserShip 0 gives 1, and 1 gives 0. This
    /// requires at least two ships.
    /// </summary>
    void FillSelfCrew(BattleData bd)
    {
        bd.EnemyShip = DataStorage.UserShips.Ships[(UserShip + 1) % 2];
        bd.EnemyCrew = new List<UserCrew>();
        foreach (var c in DataStorage.UserCrew.Crew)
        {
            if (c.UserShip == bd.EnemyShip.ID)
            {
                bd.EnemyCrew.Add(c);
            }
        }
    }

    /// <summary>
    /// Arena wins over everything else and fills only the two arena team arrays. Otherwise the
    /// player side is filled only when UserShip is a valid index, and the enemy is then pvp,
    /// adventure or self, in that order. An invalid index returns an empty BattleData.
    /// </summary>
    BattleData GetBattleData()
    {
        BattleData bd = new BattleData();

        if (Arena != null)
        {
            bd.ArenaTeam0 = Arena.GetArray("team0");
            bd.ArenaTeam1 = Arena.GetArray("team1");
        }
        else if (DataStorage.UserShips.Ships.Count > UserShip)
        {
            FillUserCrew(bd);
            if (PvpCrew != null)
            {
                FillPvpCrew(bd);
            }
            else if (AdventureId > 0)
            {
                FillAdventureCrew(bd);
            }
            else
            {
                FillSelfCrew(bd);
            }
        }

        return bd;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        Time.timeScale = TimeScale;
        if (_waitLoading && DataLoader.IsLoaded)
        {
            _waitLoading = false;
            // With no adventure, pvp or arena selected, the first ship's ID is used to search for
            // an opponent, and OnFoundOpponent continues from there.
            if (AdventureId == 0 && PvpCrew == null && Arena == null)
            {
                Helper.DoComplexRequest("pvpa/search/" + DataStorage.UserShips.Ships[0].ID, OnFoundOpponent);
            }
            else
            {
                // Arena goes straight to the battle screen and skips placement.
                if (Arena != null)
                {
                    LoadBattle();
                    SwitchScreen("battle");
                }
                else if (PvpCrew != null)
                {
                    // Seeds the shared randomizer with a fresh value before the battle loads.
                    Helper.SetRandimize(UnityEngine.Random.Range(0, Int32.MaxValue));
                    SwitchScreen("placement " + PvpCrew.GetKey("Name", string.Empty) + ' ' + PvpCrew.GetInt("Division", 0));
                    LoadBattle();
                }
                else if (_needStartAdv && AdventureId > 0)
                {
                    Helper.SetRandimize(UnityEngine.Random.Range(0, Int32.MaxValue));

                    new CmdAdventureStart(DataStorage.UserShips.Ships[0], AdventureId).DoIt();
                }
                else
                {
                    Helper.SetRandimize(UnityEngine.Random.Range(0, Int32.MaxValue));
                    if (AdventureId > 0)
                    {
                        SwitchScreen("placement " + DataStorage.Adventures[AdventureId].Name);
                    }
                    else
                    {
                        SwitchScreen("placement");
                    }
                    LoadBattle();
                }
            }
            OnLangChanged();
        }

        // The controller ticks only while the result screen reference exists, that is after
        // OnStart and before DoCleanup.
        if (_resultScreen != null)
        {
            _controller.Update();
        }

        if (_resultScreen != null)
        {
            // Camera gestures apply only while the result is hidden and exactly one touch or the
            // left mouse button is down. The starting point decides whether the rotate collider,
            // the zoom collider, or neither takes the drag.
            if (!_resultScreen.Visible && (Input.touchCount == 1 || Input.GetMouseButton(0)))
            {
                Vector2 mosePos;
                if (Input.touchSupported)
                {
                    mosePos = Input.touches[0].position;
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        _startRotaterPos = mosePos;
                        _doRotate = _rotater.OverlapPoint(_startRotaterPos);
                        _doZoom = _zoomer.OverlapPoint(_startRotaterPos);
                    }
                }
                else
                {
                    mosePos = Input.mousePosition;
                    if (Input.GetMouseButtonDown(0))
                    {
                        _startRotaterPos = mosePos;
                        _doRotate = _rotater.OverlapPoint(_startRotaterPos);
                        _doZoom = _zoomer.OverlapPoint(_startRotaterPos);
                    }
                }

                // Rotation is 0.5 per pixel of vertical movement, and zoom is 0.1. A 20-pixel move
                // up rotates by 10 or zooms by 2. Camera panning is turned off while either
                // gesture runs.
                if (_doRotate)
                {
                    _camera.DragEnabled = false;
                    _rotCamera.Rotate(0.5f * (mosePos.y - _startRotaterPos.y));
                    _startRotaterPos = mosePos;
                }

                if (_doZoom)
                {
                    _camera.DragEnabled = false;
                    _zoomCamera.Zoom(0.1f * (mosePos.y - _startRotaterPos.y));
                    _startRotaterPos = mosePos;
                }
            }
            else
            {
                // On release both gestures end, and camera panning returns unless the result
                // screen is showing.
                _doRotate = false;
                _doZoom = false;
                _camera.DragEnabled = !_resultScreen.Visible;
            }

            if (_rotateArrows != null)
            {
                _rotateArrows.gameObject.SetActive(_doRotate);
            }
            if (_zoomArrows != null)
            {
                _zoomArrows.gameObject.SetActive(_doZoom);
            }
        }

        // While placement is open, it mirrors both teams' health from the controller.
        if (_placement != null && _placement.Visible)
        {
            var plh = _controller.GetTeamHealth(Team.PLayer);
            var elh = _controller.GetTeamHealth(Team.Enemy);
            _placement.SetupHp(plh, elh);
        }

        if (_battleScreen != null)
        {
            _battleScreen.SetEnemyHealth(_controller.GetTeamHealth(Team.Enemy));
            _battleScreen.SetPlayerHealth(_controller.GetTeamHealth(Team.PLayer));
        }

        // Music follows the option every frame, so toggling it mid-battle takes effect
        // immediately.
        if (Music != null)
        {
            if (Options.Instance.MusicOn && !Music.isPlaying)
            {
                Music.Play();
            }
            if (!Options.Instance.MusicOn && Music.isPlaying)
            {
                Music.Stop();
            }
        }

        // Checked every frame. Once the chest show ends, this moves to the result unless the
        // result is already visible or the loading screen is current.
        if (_cells.Chest != null && _cells.Chest.IsShowFinished() && _resultScreen != null && !_resultScreen.Visible && CurScreen.name != "loading")
        {
            SwitchScreen(_battleResult ? "result win" : "result lose");
        }
    }

    /// <summary>
    /// The controller's fixed-step update runs here. The null check covers frames after DoCleanup.
    /// </summary>
    void FixedUpdate()
    {
        if (_controller != null)
        {
            _controller.DoFixedUpdate();
        }
    }

    /// <summary>
    /// BattleMode follows the same priority as GetBattleData: arena, then pvpa, else adventure. The
    /// finish command later sends this mode.
    /// </summary>
    private void LoadBattle()
    {
        if (Arena != null)
        {
            BattleMode = "arena";
        }
        else if (PvpCrew != null)
        {
            BattleMode = "pvpa";
        }
        else
        {
            BattleMode = "adventure";
        }

        _controller.Load(GetBattleData(), _cells);
        // Arena has no placement step, so its player team is never handed to the placement screen.
        if (Arena == null)
        {
            _placement.SetupTeam(_controller.PlayerTeam);
        }
        _battleScreen.Setup(_mover);

        if (!Options.Instance.SoundsOn)
        {
            var sounds = FindObjectsOfType<AudioSource>();
            foreach (var sound in sounds)
            {
                if (sound.name != "Music")
                {
                    sound.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Stores the found opponent as PvpCrew and clears Arena, so LoadBattle picks pvpa. It then
    /// sends the select request with the opponent's ID and opens placement with the opponent's name
    /// and division.
    /// </summary>
    void OnFoundOpponent(JSONNode obj)
    {
        Arena = null;
        PvpCrew = obj;
        Helper.DoBaseRequest("pvpa/select/" + PvpCrew.GetKey("ID", string.Empty));
        SwitchScreen("placement");
        _placement.SetEnemyName(PvpCrew.GetKey("Name", string.Empty), PvpCrew.GetInt("Division", 0));
        LoadBattle();
    }


    /// <summary>
    /// When the cells ask for positions to be stored, are not a heap, and the main tutorial is not
    /// running, one request per player unit saves its current cell. The battle then starts.
    /// </summary>
    void StartBattle()
    {
        if (_cells.NeedStorePosition && !_cells.IsHeap && !Tutorial.Instance.IsMainTutorial)
        {
            var res = _controller.PlayerTeam.GetUnit();
            foreach (var u in res)
            {
                int cell = _cells.GetUnitCell(u.View);
                Helper.DoBaseRequest("crew/position/" + u.CrewId + "/unit/" + cell);
            }
        }
        _controller.Start();
    }

    /// <summary>
    /// Uses the action's own prefab when it is named and instantiates. Otherwise it falls back by
    /// type: Sector gives "sector_magic", Line gives "line_arrow", and anything else gives
    /// "circle_magic". The telegraph starts at the hero; abilities are set up with the hero, other
    /// actions with the controller.
    /// </summary>
    Telegraph CreateTelegraph(IBattleAction action)
    {
        Telegraph t = null;

        if (!string.IsNullOrEmpty(action.TelegraphPrefab))
        {
            t = TelegraphStorage.Instance.Instantiate(action.TelegraphPrefab);
        }

        if (t == null)
        {
            if (action.TelegraphType == TelegraphType.Sector)
            {
                t = TelegraphStorage.Instance.Instantiate("sector_magic");
            }
            else if (action.TelegraphType == TelegraphType.Line)
            {
                t = TelegraphStorage.Instance.Instantiate("line_arrow");
            }
            else
            {
                t = TelegraphStorage.Instance.Instantiate("circle_magic");
            }
        }

        t.SetupBattleField(_cells);

        t.transform.position = _controller.Hero.Position;
        if (action is AbilityController)
        {
            t.Setup(_controller.Hero, action);
        }
        else
        {
            t.Setup(_controller, action);
        }
        t.Apply += OnApplyAction;
        t.Cancel += OnCancelAction;
        return t;
    }

    /// <summary>
    /// Ignored while the cooldown is above 0. Actions without a telegraph fire at once, at the zero
    /// position and with no target.
    /// </summary>
    void OnActionClick(IBattleAction action)
    {
        if (action.GetNormalizedCooldown() > 0)
        {
            return;
        }

        if (action.TelegraphType != TelegraphType.None)
        {
            CreateTelegraph(action);
        }
        else
        {
            _controller.UseBattleAction(action, Vector3.zero, null);
        }
    }

    /// <summary>
    /// Dragging only opens telegraphed actions, and the new telegraph is put straight into drag
    /// mode.
    /// </summary>
    void OnActionDrag(IBattleAction action)
    {
        if (action.GetNormalizedCooldown() > 0)
        {
            return;
        }

        if (action.TelegraphType != TelegraphType.None)
        {
            var t = CreateTelegraph(action);
            t.ForceDrag();
        }
    }

    void OnCancelAction(Telegraph t)
    {
        Destroy(t.gameObject);
    }

    /// <summary>
    /// Line abilities of the TargetCast or CurrentTargetCast class snap to the first enemy on the
    /// line. The aim point becomes the target's center moved toward the hero side by the sum of
    /// both radii; radii of 1 and 0.5 place it 1.5 units from the target. The telegraph is
    /// destroyed after use.
    /// </summary>
    void OnApplyAction(Telegraph t)
    {
        var pos = t.TargPosition;
        var ab = t.Action as AbilityController;
        UnitController target = null;
        if (ab != null && ab.Model.Telegraph == TelegraphType.Line)
        {
            if (ab.Model.Class == AbilityClass.TargetCast || ab.Model.Class == AbilityClass.CurrentTargetCast)
            {
                target = _controller.EnemyTeam.GetLineTarget(_controller.Hero.Position, t.TargPosition, ab.TelegraphAngle);
                if (target != null)
                {
                    pos = target.Position + (_controller.Hero.Position - t.TargPosition).normalized * (target.Radius + _controller.Hero.Radius);
                }
            }
        }
        _controller.UseBattleAction(t.Action, pos, target);
        Destroy(t.gameObject);
    }

    private void OnSelectTarget(UnitView unitView, SupportController support)
    {
        _controller.SelectTarget(unitView, support);
    }

    /// <summary>
    /// Cleans up both teams and drops the controller. It then destroys the camera ground
    /// immediately and clears the screen references, so OnUpdate skips the sections that need them.
    /// </summary>
    public override void DoCleanup()
    {
        base.DoCleanup();

        _controller.PlayerTeam.DoCleanup();
        _controller.EnemyTeam.DoCleanup();

        _controller = null;

        var cam = Camera.main.GetComponent<BattleCamera>();
        if (cam != null)
        {
            DestroyImmediate(cam.Ground);
            cam.Ground = null;
        }

        _placement = null;
        _resultScreen = null;
    }
}
