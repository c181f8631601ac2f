/*
 * Drives the adventure map screen: three ship buttons with repair state, the act's islands and a
 * camera that moves along the act's spline. The static CameraSplineShowPos keeps the camera
 * position between shows; on the first show it is set to the last island's position, which also
 * becomes the camera's drag limit. FixedUpdate redraws the ships and eases the camera toward
 * _flyPos, and the road slider jumps the camera to an island. Clicking an adventure stores its id
 * and next star level in BattleScreensManager and opens "adv_info".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class Adventures : GuiScreen
{
	private readonly Button[] _ships = new Button[3];

	private readonly Image[] _cadavers = new Image[3];

	private readonly Text[] _times = new Text[3];

	private StoryActs _acts;

	private ActRoad _road;

	public Material Grayscale;

	/// <summary>
	/// Below zero means no position has been saved yet; shared by every instance of the screen.
	/// </summary>
	public static float CameraSplineShowPos = -1f;

	private ActView _curAct;

	private CameraIsland _camera;

	/// <summary>
	/// Target spline position for the camera glide; -1 means no glide.
	/// </summary>
	private float _flyPos;

	public Adventures()
	{
	}

	protected override void OnStart()
	{
		base.OnStart();
		_acts = GetChild<StoryActs>("acts");
		for (int i = 0; i < 3; i++)
		{
			_ships[i] = GetChild<Button>("btn_ship" + i);
			_cadavers[i] = Helper.GetChild<Image>(_ships[i].gameObject, "cadaver");
			_times[i] = Helper.GetChild<Text>(_ships[i].gameObject, "txt_repair_time");
		}
		_road = GetChild<ActRoad>("map");
		_road.OnChangeRoadPos += OnChangeRoadPos;
	}

	public override void OnShow()
	{
		base.OnShow();
		// The handler is subscribed only on the first show, so repeat shows do not add it twice.
		if (_curAct == null)
		{
			_curAct = ((AdventureScreenManager)_manager).Act;
			_curAct.OnAdventureClick += OnAdventureClick;
			_camera = Camera.main.GetComponent<CameraIsland>();
		}
		_camera.DragEnabled = true;
		Camera.main.farClipPlane = 700f;
		_road.Setup(1);
		// With a saved position the drag limit set on the first show is kept.
		if (CameraSplineShowPos < 0f)
		{
			CameraSplineShowPos = _curAct.GetSplinePosForLastIsland();
			_camera.SetSplineLimit(CameraSplineShowPos + 0.1f);
		}
		_flyPos = CameraSplineShowPos;
		_acts.Setup(0);
	}

	private void ShowShip(int idx)
	{
		// Button 0 is never hidden here; buttons 1 and 2 show only when the player owns more than
		// that many ships.
		if (idx > 0)
		{
			_ships[idx].gameObject.SetActive(DataStorage.UserShips.Ships.Count > idx);
		}
		if (DataStorage.UserShips.Ships.Count <= idx || !_ships[idx].gameObject.activeSelf)
		{
			return;
		}
		UserData.UserShip userShip = DataStorage.UserShips.Ships[idx];
		bool hasCadaver = false;
		// The cadaver icon lights up if any Unit crew member on this ship is marked Cadaver.
		foreach (UserData.UserCrew userCrew in DataStorage.UserCrew.Crew)
		{
			if (userCrew.UserShip != userShip.ID || userCrew.Type != StaticData.CrewType.Unit)
			{
				continue;
			}
			UserData.UserUnit userUnit = DataStorage.UserUnits.Units.FirstOrDefault((UserData.UserUnit x) => x.ID == userCrew.CrewID);
			if (userUnit != null)
			{
				hasCadaver = hasCadaver || userUnit.Cadaver;
			}
		}
		_cadavers[idx].enabled = hasCadaver;
		// A repair timer still in the future shows the time left, the shadow and a grayscale icon.
		_times[idx].text = ((userShip.Timer > UnixTimeStamp.TimeStamp) ? UnixTimeStamp.GetDottedTimeSpan(userShip.Timer) : string.Empty);
		Helper.GetChild<Image>(_ships[idx].gameObject, "shadow").enabled = userShip.Timer > UnixTimeStamp.TimeStamp;
		Image icon = Helper.GetChild<Image>(_ships[idx].gameObject, "ico");
		icon.material = ((userShip.Timer > UnixTimeStamp.TimeStamp) ? Grayscale : null);
		icon.sprite = ResourcesStorage.GetSprite("GUI/Ships/" + userShip.GetPrefub());
	}

	private void OnAdventureClick(AdventureView adventureView)
	{
		CameraSplineShowPos = _curAct.CameraSpline.SplinePos;
		BattleScreensManager.AdventureId = adventureView.Adventure.ID;
		UserData.UserAdventure userAdventure = DataStorage.UserAdventures.Adventures.FirstOrDefault((UserData.UserAdventure x) => x.Adventure == BattleScreensManager.AdventureId);
		// The info screen gets the next star level: one above the stars earned, or Star1 if never
		// played.
		BattleScreensManager.AdventureStars = ((userAdventure != null) ? (userAdventure.Stars + 1) : StaticData.AdvStars.Star1);
		Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
		_manager.SwitchScreen("adv_info");
	}

	public override void OnBtnClick(Button btn)
	{
		CameraSplineShowPos = _curAct.CameraSpline.SplinePos;
		if (btn.name.StartsWith("btn_ship"))
		{
			// The number parsed from the button name indexes the player's ships.
			int shipIdx = Helper.Parse(btn.name);
			_manager.SwitchScreen("map_ship  " + DataStorage.UserShips.Ships[shipIdx].ID);
		}
		else if (btn.name == "act0")
		{
			// "act0" sends the camera back to the last island through the FixedUpdate glide.
			CameraSplineShowPos = _curAct.GetSplinePosForLastIsland();
			_flyPos = CameraSplineShowPos;
		}
		else if (btn.name == "btn_close")
		{
			_manager.SwitchScreen("loading Island");
		}
		else
		{
			base.OnBtnClick(btn);
		}
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < 3; i++)
		{
			ShowShip(i);
		}
		if (_curAct == null)
		{
			return;
		}
		CameraSplineShowPos = _curAct.CameraSpline.SplinePos;
		// A target of zero or less, or one already reached within 0.001, needs no movement.
		if (_flyPos <= 0f || Helper.IsEqual(_curAct.CameraSpline.SplinePos, _flyPos, 0.001f))
		{
			return;
		}
		// Dragging by the player cancels the glide.
		if (_camera.IsDragging)
		{
			_flyPos = -1f;
			return;
		}
		// Moves three times the remaining distance per second, so it slows near the target; e.g.
		// 0.5 left at a 0.02 s step gives 0.03.
		float step = (_flyPos - _curAct.CameraSpline.SplinePos) * 3f * Time.fixedDeltaTime;
		_curAct.CameraSpline.SplinePos += step;
		if (Mathf.Abs(step) < 0.0002f)
		{
			_flyPos = -1f;
		}
	}

	private void OnChangeRoadPos(float f)
	{
		if (_curAct != null)
		{
			// The slider value is scaled by 20 and truncated to an island index, e.g. 0.37 gives
			// island 7, then clamped to the drag limit.
			float splinePosForIsland = _curAct.GetSplinePosForIsland((int)(f * 20f));
			_curAct.CameraSpline.SplinePos = Mathf.Clamp(splinePosForIsland, 0f, _camera.SplineLimit);
		}
	}
}
