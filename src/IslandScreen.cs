/*
 * Island heads-up screen: OnStart looks up its texts, sliders and notification badges, and once
 * Init sets IsIninted, Update rewrites them every frame from DataStorage, showing resources
 * against warehouse capacity, rating, shield time, workers and the objectives badge. Button clicks
 * are routed by name to other screens through the manager. The "btn_all" panel slides between its
 * first recorded position and 890 units left of it, moved in Update according to _panelMoveDir.
 * OnShow re-enables island camera drag, refreshes the league icon and may queue the recruit extra
 * tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Всплывающие кнопки на локации.
/// </summary>
internal class IslandScreen : GuiScreen
{
    #region Variables

    private Text _nick;
    private Text _rating;
    private Text _shield;
    private Text _shield2;
    private Text _workers;
    private Text _woodVal;
    private Text _stoneVal;
    private Text _goldVal;
    private Text _skullVal;
    private Text _woodMax;
    private Text _stoneMax;
    private Text _goldMax;

    private Slider _wood;
    private Slider _stone;
    private Slider _gold;

    private Image _notifClan;
    private Image _notifObj;
    private Image _notifAchiev;
    private Image _notifMail;
    private Image _notifAll;

    private Text _objPoints;

    /// <summary>
    /// Transform of the "btn_all" button, moved as the "more" panel.
    /// </summary>
    private Transform _panel;
    /// <summary>
    /// Vector3.zero means the rest position has not been captured yet; ShowButtonsPanel records it
    /// on first use.
    /// </summary>
    private Vector3 _panelPos;
    /// <summary>
    /// Makes Update set the league icon only once; OnShow refreshes it on later visits.
    /// </summary>
    private bool _divisionPicUpdated;

    /// <summary>
    /// Set only by Init, which IslandScreenManager calls once the data is loaded; Update does
    /// nothing until then.
    /// </summary>
    public bool IsIninted { get; private set; }

    #endregion
    #region GUI methods

    /// <summary>
    /// Every lookup must find its child, because Update dereferences these fields without checks.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        _nick = this.GetChild<Text>("txt_name");
        _rating = this.GetChild<Text>("txt_rating");
        _shield = this.GetChild<Text>("txt_shield_time");
        _shield2 = this.GetChild<Text>("txt_shield_time2");
        _workers = this.GetChild<Text>("txt_worker_val");
        _woodVal = this.GetChild<Text>("txt_wood_val");
        _stoneVal = this.GetChild<Text>("txt_stone_val");
        _goldVal = this.GetChild<Text>("txt_gold_val");
        _woodMax = this.GetChild<Text>("txt_wood_max");
        _stoneMax = this.GetChild<Text>("txt_stone_max");
        _goldMax = this.GetChild<Text>("txt_gold_max");
        _skullVal = this.GetChild<Text>("txt_skull_val");
        _wood = this.GetChild<Slider>("wood");
        _stone = this.GetChild<Slider>("stone");
        _gold = this.GetChild<Slider>("gold");

        // кнопки
        _notifClan = Helper.GetChild<Image>(GetButton("btn_clan").Obj.gameObject, "ico_notification");
        // Each badge is the "ico_notification" child of its button; "btn_achiev" feeds the
        // objectives badge.
        _notifObj = Helper.GetChild<Image>(GetButton("btn_achiev").Obj.gameObject, "ico_notification");
        _notifAchiev = Helper.GetChild<Image>(GetButton("btn_achiev_old").Obj.gameObject, "ico_notification");
        _notifMail = Helper.GetChild<Image>(GetButton("btn_mail").Obj.gameObject, "ico_notification");
        _notifAll = Helper.GetChild<Image>(GetButton("btn_all").Obj.gameObject, "ico_notification");
        _objPoints = this.GetChild<Text>("txt_achiev_points");

        ButtonAnims all = this.GetChild<ButtonAnims>("btn_all");

        _panel = all.transform;
        _panelPos = Vector3.zero;
        // Resetting here makes the extra-tutorial check in Update run again after each start.
        _canDopTutorShow = true;
    }

    /// <summary>
    /// +1 moves the panel right toward its rest position, -1 moves it left, and 0 leaves it still.
    /// </summary>
    private int _panelMoveDir;
    /// <summary>
    /// Cleared once Tutorial reports pending extra tutorials, which stops the per-frame check.
    /// </summary>
    private bool _canDopTutorShow = true;

    public void Init()
    {
        IsIninted = true;
    }

    /// <summary>
    /// Обработка кнопки показа, а также скрытие окна "Еще" при нажатии на другую.
    /// </summary>
    /// <param name="btn">Кнопка для обработки.</param>
    public override void OnBtnClick(Button btn)
    {
        // With the panel more than 10 units left of rest, any click first sends it back; for
        // btn_all this calls ShowButtonsPanel twice, and since the panel has not moved in between,
        // both calls set +1.
        if (_panel.localPosition.x < _panelPos.x - 10)
        {
            ShowButtonsPanel();
        }

        if (btn.name == "btn_battle")
        {
            _manager.SwitchScreen("choice_battle");
        }
        else if (btn.name == "btn_shield")
        {
            _manager.SwitchScreen("shields");
        }
        else if (btn.name == "btn_bank")
        {
            _manager.SwitchScreen("bank");
        }
        else if (btn.name == "btn_achiev")
        {
            _manager.SwitchScreen("achiev");
        }
        else if (btn.name == "btn_achiev_old")
        {
            _manager.SwitchScreen("achiev_old");
        }
        else if (btn.name == "btn_hero")
        {
            _manager.SwitchScreen("choice_captain logovo");
        }
        else if (btn.name == "btn_market")
        {
            _manager.SwitchScreen("market");
        }
        else if (btn.name == "btn_inventory")
        {
            _manager.SwitchScreen("inventory");
        }
        else if (btn.name == "btn_options")
        {
            _manager.SwitchScreen("option");
        }
        else if (btn.name == "btn_build")
        {
            _manager.SwitchScreen("townhall");
        }
        else if (btn.name == "btn_rating")
        {
            _manager.SwitchScreen("rating");
        }

        else if (btn.name == "btn_worker" && DataStorage.UserRes.Workers < 4)
        {
            _manager.SwitchScreen("worker");
        }
        else if (btn.name == "btn_wood")
        {
            _manager.SwitchScreen("market wood");
        }
        else if (btn.name == "btn_stone")
        {
            _manager.SwitchScreen("market stone");
        }
        else if (btn.name == "btn_gold")
        {
            _manager.SwitchScreen("market gold");
        }

        else if (btn.name == "btn_all")
        {
            ShowButtonsPanel();
        }

        else if (btn.name == "btn_chat")
        {
            _manager.SwitchScreen("chat");
        }
        else
        {
            // Names not listed here are handled by GuiScreen.
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Открытие/закрытие панели "Еще".
    /// </summary>
    private void ShowButtonsPanel()
    {
        // The rest position is captured lazily, and the button's animations are disabled before
        // the panel first moves.
        if (_panelPos == Vector3.zero)
        {
            ButtonAnims all = this.GetChild<ButtonAnims>("btn_all");
            all.DisableAnims();
            _panelPos = _panel.localPosition;
        }

        // Example: rest x = 0 and the panel at -890, so -890 < -10 and it heads back (+1); at rest
        // it slides left (-1).
        if (_panel.localPosition.x < _panelPos.x - 10)
        {
            _panelMoveDir = 1;
        }
        else
        {
            _panelMoveDir = -1;
        }
    }

    private void Update()
    {
        if (!IsIninted)
        {
            return;
        }

        _nick.text = DataStorage.UserInfo.Name;

        if (_panelMoveDir != 0)
        {
            Vector3 pos = _panel.localPosition;
            // Moves 3000 units per second; the 890-unit travel takes about 0.3 s, roughly 50 units
            // a frame at 60 fps.
            pos.x += _panelMoveDir * 3000 * Time.deltaTime;

            // Clamps to an end point and stops, so overshooting in the last frame never leaves the
            // panel past either limit.
            if (_panelMoveDir == -1 && pos.x < _panelPos.x - 890)
            {
                pos.x = _panelPos.x - 890;
                _panelMoveDir = 0;
            }
            else if (_panelMoveDir == 1 && pos.x > _panelPos.x)
            {
                pos.x = _panelPos.x;
                _panelMoveDir = 0;
            }

            _panel.localPosition = pos;
        }

        _woodVal.text = DataStorage.UserRes.Wood.ToString();
        _stoneVal.text = DataStorage.UserRes.Stone.ToString();
        _goldVal.text = DataStorage.UserRes.Gold.ToString();
        _skullVal.text = DataStorage.UserRes.Real.ToString();

        // The warehouse model supplies the capacity per resource.
        StaticData.BuildingModel model = HelperDataStorage.GetBuildinModel(StaticData.BuildingType.WareHouse);

        // A missing warehouse model shows "max 0" and empty sliders.
        _woodMax.text = "max " + (model != null ? model.CapacityWood : 0);
        _stoneMax.text = "max " + (model != null ? model.CapacityStone : 0);
        _goldMax.text = "max " + (model != null ? model.CapacityGold : 0);

        _wood.maxValue = model != null ? model.CapacityWood : 0;
        _wood.value = DataStorage.UserRes.Wood;

        _stone.maxValue = model != null ? model.CapacityStone : 0;
        _stone.value = DataStorage.UserRes.Stone;

        _gold.maxValue = model != null ? model.CapacityGold : 0;
        _gold.value = DataStorage.UserRes.Gold;

        _rating.text = DataStorage.UserProgress.Rating.ToString();

        // The shield counts as expired once its end timestamp is not later than the current Unix
        // time.
        if (DataStorage.UserProgress.ShieldTimer <= UnixTimeStamp.TimeStamp)
        {
            _shield.text = StaticData.Language.Get("zero_shield");
            _shield2.text = StaticData.Language.Get("zero_shield");
        }
        else
        {
            _shield.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserProgress.ShieldTimer);
            _shield2.text = UnixTimeStamp.GetReadableTimeSpan(DataStorage.UserProgress.ShieldTimer);
        }

        // The 4 matches the limit in the worker check of OnBtnClick.
        _workers.text = DataStorage.UserRes.Workers + "/4";

        // обработка нотификов
        _notifClan.gameObject.SetActive(false);
        _notifMail.gameObject.SetActive(false);
        _notifAchiev.gameObject.SetActive(false);
        _notifAll.gameObject.SetActive(false);

        // обработка нотификов задач
        var taskNotif = false;
        // Only the first three objectives are checked and the loop stops at the first completed
        // one.
        for (int i = 0; i < 3 && !taskNotif; ++i)
        {
            if (DataStorage.UserObjectives.Objectives != null && i < DataStorage.UserObjectives.Objectives.Count)
            {
                var obj = DataStorage.UserObjectives.Objectives[i];
                taskNotif = obj.Current >= obj.Value;
            }
        }
        // On when any of the checked objectives is complete.
        _notifObj.gameObject.SetActive(taskNotif);

        _objPoints.text = DataStorage.UserProgress.ObjectivesPoints.ToString();

        if (!_divisionPicUpdated)
        {
            _divisionPicUpdated = true;
            // The user's division must be a valid index into DataStorage.Divisions.
            var division = DataStorage.Divisions[DataStorage.UserProgress.Division];
            GetButton("btn_rating").Obj.GetComponent<Image>().sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
        }

        // Outside the main tutorial this checks each frame until an extra tutorial is pending.
        if (_canDopTutorShow && !Tutorial.Instance.IsMainTutorial)
        {
            Tutorial.CheckDopTutors();
            _canDopTutorShow = !Tutorial.Instance.HaveDopTutors;
        }
    }

    public override void OnShow()
    {
        base.OnShow();

        // Drag enables touch handling in IslandCanvas.ProcessTouch.
        Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
        Camera.main.farClipPlane = 700f;

        // Before Init the icon is set by the first Update pass instead.
        if (IsIninted)
        {
            var division = DataStorage.Divisions[DataStorage.UserProgress.Division];
            GetButton("btn_rating").Obj.GetComponent<Image>().sprite = ResourcesStorage.GetSprite("GUI/League/" + division.Icon);
        }

        // Queues the recruit extra tutorial once the ship one is complete and no other is pending.
        if (Tutorial.IsDopTutorComplete(DopTutors.Ship) && !Tutorial.IsDopTutorComplete(DopTutors.Reqruit) && !Tutorial.Instance.HaveDopTutors)
        {
            Tutorial.Instance.AddDopTutor(DopTutors.Reqruit);
        }
    }

    #endregion
}
