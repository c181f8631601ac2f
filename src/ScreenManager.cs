/*
 * Manages the UI screens under one Canvas. Screens are built from resource samples on first
 * request, cached by name, and shown one at a time through SwitchScreen. Each switch pushes the
 * previous screen and its argument string onto a back stack that MoveScreenBack pops, destroying
 * the screen it leaves unless that screen's name is in a fixed keep list. Argument strings are
 * space-separated: screen name, data tag, then an integer show parameter. Start sets the static
 * Instance and links the tutorial, and Update does nothing until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ScreenManager : MonoBehaviour
{
	/// <summary>
	/// Cache of created screens keyed by name; Add keeps the first screen registered under a name.
	/// </summary>
	protected readonly Dictionary<string, GuiScreen> Screens = new Dictionary<string, GuiScreen>();

	/// <summary>
	/// Back stack whose last entry is the screen MoveScreenBack returns to.
	/// </summary>
	private readonly List<BackGuiScreen> _backList = new List<BackGuiScreen>();

	private static ScreenManager _instance;

	protected GuiScreen CurScreen;

	/// <summary>
	/// Argument string of the current screen, pushed with it so that going back can reapply the
	/// same data.
	/// </summary>
	private string _lastArgs;

	private bool _inited;

	private static Tutorial _tutorial;

	/// <summary>
	/// Click sounds indexed by the ClickSound value minus one, taken in order from this object's
	/// AudioSource components.
	/// </summary>
	private AudioSource[] _clicks;

	public static ScreenManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Start()
	{
		_instance = this;
		// The drag threshold scales with screen width: 1080 pixels gives 21 through integer
		// division.
		UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = Screen.width / 50;
		_clicks = base.GetComponents<AudioSource>();
		base.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
		base.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Subclass setup runs before the tutorial is linked and before _inited lets Update
		// proceed.
		OnStart();
		_tutorial = Tutorial.Instance;
		if (_tutorial == null)
		{
			_tutorial = new Tutorial();
		}
		_tutorial.UI = this;
		_inited = true;
	}

	public void Add(string shortName, GuiScreen guiScreen)
	{
		if (!Screens.ContainsKey(shortName))
		{
			Screens.Add(shortName, guiScreen);
		}
		// Every added screen starts hidden and linked to this manager, even when its name was
		// already cached.
		guiScreen.Visible = false;
		guiScreen.SetManager(this);
	}

	/// <summary>
	/// Clones the sample as the component type chosen by name and parents it here. An unknown name
	/// or a missing sample returns null, and nothing is cached.
	/// </summary>
	protected virtual GuiScreen CreateScreen(string screenName, GameObject sample = null)
	{
		GuiScreen guiScreen = null;
		if (sample == null)
		{
			sample = ResourcesStorage.GetScreen(screenName);
		}
		if (sample != null)
		{
			switch (screenName)
			{
			case "bank":
				guiScreen = Helper.Clone<BankWindow>(sample, base.transform);
				break;
			case "not_enought":
				guiScreen = Helper.Clone<NotEnought>(sample, base.transform);
				break;
			case "confirm":
				guiScreen = Helper.Clone<ConfirmWindow>(sample, base.transform);
				break;
			case "start_pvp":
				guiScreen = Helper.Clone<PvpInfo>(sample, base.transform);
				break;
			case "units":
				guiScreen = Helper.Clone<UnitsWindow>(sample, base.transform);
				break;
			case "unit_info":
				guiScreen = Helper.Clone<UnitInfoWindow>(sample, base.transform);
				break;
			case "shields":
				guiScreen = Helper.Clone<ShieldsWindow>(sample, base.transform);
				break;
			case "loading":
				guiScreen = Helper.Clone<LoadingBattle>(sample, base.transform);
				break;
			case "achiev":
				guiScreen = Helper.Clone<AchievsWindow>(sample, base.transform);
				break;
			case "voodoo_units":
				guiScreen = Helper.Clone<VooDooUnits>(sample, base.transform);
				break;
			case "market":
				guiScreen = Helper.Clone<Market>(sample, base.transform);
				break;
			case "armory":
				guiScreen = Helper.Clone<Armory>(sample, base.transform);
				break;
			case "ship_skins":
				guiScreen = Helper.Clone<ShipSkins>(sample, base.transform);
				break;
			case "adv_info":
				guiScreen = Helper.Clone<AdventureInfo>(sample, base.transform);
				break;
			case "inventory":
				guiScreen = Helper.Clone<Inventory>(sample, base.transform);
				break;
			case "choise_hero":
				guiScreen = Helper.Clone<ChoiseHero>(sample, base.transform);
				break;
			case "spoken_head":
				guiScreen = Helper.Clone<SpokenHead>(sample, base.transform);
				break;
			case "player_name":
				guiScreen = Helper.Clone<PlayerName>(sample, base.transform);
				break;
			case "map_ship":
				guiScreen = Helper.Clone<Ship>(sample, base.transform);
				break;
			case "option":
				guiScreen = Helper.Clone<OptionsWindow>(sample, base.transform);
				break;
			case "townhall":
				guiScreen = Helper.Clone<TawnHallWindow>(sample, base.transform);
				break;
			case "rating":
				guiScreen = Helper.Clone<RatingWindow>(sample, base.transform);
				break;
			case "speed_up":
				guiScreen = Helper.Clone<SpeedupWindow>(sample, base.transform);
				break;
			case "worker":
				guiScreen = Helper.Clone<WorkerWindow>(sample, base.transform);
				break;
			case "achiev_old":
				guiScreen = Helper.Clone<OldAchievs>(sample, base.transform);
				break;
			case "choice_adventure":
				guiScreen = Helper.Clone<GuiScreen>(sample, base.transform);
				break;
			case "choice_battle":
				guiScreen = Helper.Clone<ChoiceBattle>(sample, base.transform);
				break;
			case "choice_event":
				guiScreen = Helper.Clone<ChoiceEvent>(sample, base.transform);
				break;
			case "choice_pvp":
				guiScreen = Helper.Clone<ChoicePvp>(sample, base.transform);
				break;
			case "choice_room":
				guiScreen = Helper.Clone<ChoiceRoom>(sample, base.transform);
				break;
			case "choice_captain":
				guiScreen = Helper.Clone<ChoiceCapitan>(sample, base.transform);
				break;
			case "shop":
				guiScreen = Helper.Clone<ShopWindow>(sample, base.transform);
				break;
			case "battle_room":
				guiScreen = Helper.Clone<BattleRoom>(sample, base.transform);
				break;
			case "waiting":
				guiScreen = Helper.Clone<WaitingWindow>(sample, base.transform);
				break;
			case "ability_up":
				guiScreen = Helper.Clone<UpgradeAbils>(sample, base.transform);
				break;
			case "garbage_reward":
				guiScreen = Helper.Clone<GarbageRewardWindow>(sample, base.transform);
				break;
			case "choiсe_ship":
				guiScreen = Helper.Clone<ChoiceShip>(sample, base.transform);
				break;
			case "port_ship":
				guiScreen = Helper.Clone<ShipBoxes>(sample, base.transform);
				break;
			case "ship_up":
				guiScreen = Helper.Clone<ShipUpgrade>(sample, base.transform);
				break;
			case "credits":
				guiScreen = Helper.Clone<CreditsWindow>(sample, base.transform);
				break;
			case "chat":
				guiScreen = Helper.Clone<ChatWindow>(sample, base.transform);
				break;
			}
		}
		if (guiScreen != null)
		{
			// Naming the clone after its key lets MoveScreenBack and Screens.Remove find it later.
			guiScreen.name = screenName;
			Add(screenName, guiScreen);
		}
		return guiScreen;
	}

	protected virtual void OnStart()
	{
	}

	/// <summary>
	/// Gives the GameObject name of the screen on top of the back stack, or an empty string when
	/// the stack is empty.
	/// </summary>
	public string GetPrevScreen()
	{
		if (_backList.Count > 0)
		{
			BackGuiScreen backGuiScreen = _backList[_backList.Count - 1];
			return backGuiScreen.Screen.name;
		}
		return string.Empty;
	}

	public void MoveScreenBack()
	{
		if (_backList.Count == 0)
		{
			return;
		}
		if (CurScreen != null)
		{
			CurScreen.OnHide();
			CurScreen.Visible = false;
			// Screens outside this list are destroyed when left and rebuilt by CreateScreen the
			// next time they are requested.
			if (CurScreen.name != "info" && CurScreen.name != "port" && CurScreen.name != "upgrade" && CurScreen.name != "island" && CurScreen.name != "battle" && CurScreen.name != "result")
			{
				Screens.Remove(CurScreen.name);
				UnityEngine.Object.DestroyImmediate(CurScreen.gameObject);
			}
		}
		BackGuiScreen backGuiScreen = _backList[_backList.Count - 1];
		_backList.Remove(backGuiScreen);
		// Entries whose screen was destroyed are skipped. If every entry is null, no screen is shown.
		while (backGuiScreen.Screen == null && _backList.Count > 0)
		{
			backGuiScreen = _backList[_backList.Count - 1];
			_backList.Remove(backGuiScreen);
		}
		CurScreen = backGuiScreen.Screen;
		if (CurScreen == null)
		{
			return;
		}
		CurScreen.Visible = true;
		_lastArgs = backGuiScreen.NameAndArgs;
		// Splitting an empty string yields a one-element array, so ApplyParamsToSreeen falls back
		// to default params.
		ApplyParamsToSreeen(CurScreen, string.IsNullOrEmpty(backGuiScreen.NameAndArgs) ? string.Empty.Split(' ') : backGuiScreen.NameAndArgs.Split(' '));
		OnSwitchScreen(backGuiScreen.NameAndArgs);
	}

	/// <summary>
	/// For example, "unit_info hero 3" passes data "hero" and param 3. A missing part defaults to
	/// an empty string or 0, and a non-numeric third part makes int.Parse throw.
	/// </summary>
	private static void ApplyParamsToSreeen(GuiScreen s, string[] args)
	{
		string screenData = string.Empty;
		int showParam = 0;
		if (args.Length > 1)
		{
			screenData = args[1];
		}
		if (args.Length > 2)
		{
			showParam = int.Parse(args[2]);
		}
		s.SetupShowingParams(screenData, showParam);
		s.OnShow();
	}

	/// <summary>
	/// Returns the cached screen or builds a new one, and may return null when CreateScreen cannot
	/// build it.
	/// </summary>
	public GuiScreen GetScreen(string screenName)
	{
		if (Screens.ContainsKey(screenName))
		{
			return Screens[screenName];
		}
		return CreateScreen(screenName);
	}

	/// <summary>
	/// The as cast yields null when the screen exists but is not of type T.
	/// </summary>
	public T GetScreen<T>(string screenName) where T : GuiScreen
	{
		if (Screens.ContainsKey(screenName))
		{
			return Screens[screenName] as T;
		}
		return CreateScreen(screenName) as T;
	}

	/// <summary>
	/// Shows the screen named by the first word of nameAndArgs. "_back_" pops the back stack
	/// instead, and "island" empties the back stack before the switch.
	/// </summary>
	public void SwitchScreen(string nameAndArgs, Action handler0 = null, Action handler1 = null)
	{
		if (nameAndArgs == "_back_")
		{
			MoveScreenBack();
			return;
		}
		if (nameAndArgs == "island")
		{
			while (_backList.Count > 0)
			{
				MoveScreenBack();
			}
		}
		string[] args = nameAndArgs.Split(' ');
		string screenName = args[0];
		// These screens are not sent to GoogleAnalytics as screen hits.
		if (screenName != "loading" && screenName != "island" && screenName != "placement" && screenName != "waiting")
		{
			GoogleAnalytics.Client.SendScreenHit(screenName);
		}
		GuiScreen screen = GetScreen(screenName);
		if (screen == null)
		{
			screen = CreateScreen(args[0]);
			if (screen == null)
			{
				return;
			}
		}
		if (CurScreen != null && CurScreen.Visible)
		{
			// An overlay screen (IsOver) leaves the current screen visible beneath it.
			if (!screen.IsOver)
			{
				CurScreen.OnHide();
				CurScreen.Visible = false;
			}
		}
		if (CurScreen != null)
		{
			// The current screen is pushed even when it stays visible under an overlay.
			_backList.Add(new BackGuiScreen(CurScreen, _lastArgs));
		}
		// Checked again after the push so that the island screen is always shown with an empty
		// back stack.
		if (screen.name == "island")
		{
			while (_backList.Count > 0)
			{
				MoveScreenBack();
			}
		}
		_lastArgs = nameAndArgs;
		CurScreen = screen;
		CurScreen.Visible = true;
		// Reparenting away and back makes the screen the last sibling, so it draws above the other
		// screens.
		CurScreen.transform.SetParent(base.transform.parent, false);
		CurScreen.transform.SetParent(base.transform, false);
		CurScreen.SetHandlers(handler0, handler1);
		ApplyParamsToSreeen(CurScreen, args);
		OnSwitchScreen(nameAndArgs);
	}

	protected virtual void OnSwitchScreen(string switchArgs)
	{
	}

	/// <summary>
	/// Loads the tutorial once data is available and runs queued commands; overrides that skip this
	/// base call lose both.
	/// </summary>
	protected virtual void OnUpdate()
	{
		if (DataLoader.IsLoaded && _tutorial != null && !_tutorial.IsLoaded)
		{
			_tutorial.Load();
		}
		CommandsQueue.DoUpdate();
	}

	private void Update()
	{
		if (_inited)
		{
			OnUpdate();
			if (_tutorial != null)
			{
				_tutorial.DoUpdate();
			}
		}
	}

	public GuiScreen GetCurScreen()
	{
		return CurScreen;
	}

	/// <summary>
	/// Destroys every cached screen except loading and then clears the cache, so the loading object
	/// survives but can no longer be found by name.
	/// </summary>
	public virtual void DoCleanup()
	{
		_instance = null;
		foreach (KeyValuePair<string, GuiScreen> screen in Screens)
		{
			if (screen.Key != "loading")
			{
				UnityEngine.Object.DestroyImmediate(screen.Value.gameObject);
			}
		}
		Screens.Clear();
		ResourcesStorage.ClearSounds();
		ResourcesStorage.ClearSprites();
	}

	public static void PlayClickSound(ClickSound sound)
	{
		if (sound == ClickSound.None)
		{
			return;
		}
		// ClickSound.None returns above, so the first non-None value maps to index 0.
		int index = (int)(sound - 1);
		// Does nothing when no manager has started, when the index is out of range or when that
		// source is disabled.
		if (_instance != null && _instance._clicks.Length > index && _instance._clicks[index].enabled)
		{
			_instance._clicks[index].Play();
		}
	}

	public void OnLangChanged()
	{
		foreach (KeyValuePair<string, GuiScreen> screen in Screens)
		{
			screen.Value.OnLangChanged();
		}
	}
}
