/*
 * Drives a ScreenManager loaded from a view description through SwitchScreen, "_back_" and
 * MoveScreenBack, checking which screens stay visible, which are destroyed and what GetPrevScreen
 * reports. It then covers a pager, a locking network command, the confirm window and the
 * tutorial's steps. The constructor loads the scene and runs a frame before taking
 * ScreenManager.Instance, and Dispose destroys the loaded roots so that each test gets a new
 * manager. The tests set static state such as DataStorage and Net, and the shared "Game"
 * collection keeps them from running in parallel with the other classes in it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UserData;
using Xunit;
using Object = UnityEngine.Object;

// The screen history of a ScreenManager with real screens and their views, and the tutorial's steps.
[Collection("Game")]
public class ScreenTests : IDisposable
{
	/// <summary>
	/// Load returns the top-level objects of the description, and these are the objects that
	/// Dispose destroys.
	/// </summary>
	private readonly GameObject[] _scene = ViewLoader.Load("events EventSystem\nui ScreenManager Canvas");
	private readonly ScreenManager _ui;

	public ScreenTests()
	{
		Engine.Frame();
		_ui = ScreenManager.Instance;
	}

	public void Dispose()
	{
		foreach (var root in _scene)
		{
			// DestroyImmediate removes the objects at once rather than at the end of a frame, so
			// the next test's ViewLoader.Load does not meet them.
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void OverlaysKeepTheScreenBelowAndBackDestroysWhatItLeaves()
	{
		_ui.SwitchScreen("choice_adventure");
		var adventure = _ui.GetCurScreen();
		// A word after the screen's name opens the waiting screen as an overlay: the screen below
		// stays visible and becomes the previous one.
		_ui.SwitchScreen("waiting server");
		var waiting = _ui.GetCurScreen();
		Assert.True(adventure.Visible && waiting.Visible);
		Assert.Equal("choice_adventure", _ui.GetPrevScreen());

		// Opening loading hides waiting, and the previous name is "waiting" alone, without the
		// argument it was opened with.
		_ui.SwitchScreen("loading Island");
		var loading = _ui.GetCurScreen();
		Assert.False(waiting.Visible);
		Assert.Equal("waiting", _ui.GetPrevScreen());

		_ui.SwitchScreen("_back_");
		Assert.Same(waiting, _ui.GetCurScreen());
		Assert.True(waiting.Visible);
		// UnityEngine.Object's == reports a destroyed object as null, so this checks that going
		// back destroyed the loading screen; Assert.Null would see the live C# reference.
		Assert.True(loading == null);

		// Moving back again destroys waiting, so GetScreen builds a new, hidden instance, and with
		// one screen left there is no previous name.
		_ui.MoveScreenBack();
		Assert.Same(adventure, _ui.GetCurScreen());
		Assert.True(waiting == null);
		var again = _ui.GetScreen("waiting");
		Assert.NotSame(waiting, again);
		Assert.False(again.Visible);
		Assert.Equal(string.Empty, _ui.GetPrevScreen());
	}

	// A screen opened over itself has only itself below; back destroys it and shows no screen again.
	[Fact]
	public void BackOverAScreenOpenedTwiceShowsNoDestroyedScreen()
	{
		// A screen built by hand must be parented under the manager and registered with Add before
		// SwitchScreen can find it by name.
		var counted = new GameObject("counted").AddComponent<CountedScreen>();
		counted.transform.SetParent(_ui.transform);
		_ui.Add("counted", counted);
		_ui.SwitchScreen("counted");
		// Each switch shows it, so Shows reaches 2, yet going back leaves no current screen rather
		// than showing it again.
		_ui.SwitchScreen("counted");
		_ui.MoveScreenBack();
		Assert.True(_ui.GetCurScreen() == null);
		Assert.Equal(2, counted.Shows);
		_ui.SwitchScreen("choice_adventure");
		Assert.True(_ui.GetCurScreen().Visible);
	}

	/// <summary>
	/// OnShow is overridden without calling the base, so a show does nothing but raise the count.
	/// </summary>
	private class CountedScreen : GuiScreen
	{
		public int Shows;

		public override void OnShow()
		{
			Shows++;
		}
	}

	// At the scroller's end the index passes the last spot; the pager highlights that spot once.
	[Fact]
	public void APagerAtTheScrollersEndChangesItsSpotOnce()
	{
		var root = ViewLoader.Load("pager Pager Scroller=@scroll\n  spot Image\n  scroll ScrollRect RectTransform content=@scroll/content\n    content RectTransform")[0];
		var pager = root.GetComponent<Pager>();
		// A 400-wide viewport over 800-wide content makes two pages, and a normalized position of
		// 1 is the right-hand end.
		pager.Scroller.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 100);
		pager.Scroller.content.sizeDelta = new Vector2(800, 100);
		pager.Scroller.horizontalNormalizedPosition = 1;
		var changes = 0;
		pager.OnChangeCurrent += () => changes++;
		// The handler counts every OnChangeCurrent, so the assert on 1 catches a spot that is set
		// again on each of the three frames.
		for (var i = 0; i < 3; i++)
			Engine.Frame();
		Object.DestroyImmediate(root);
		Assert.Equal(1, pager.Current);
		Assert.Equal(1, changes);
	}

	// A command that locks is sent at once, and the waiting screen follows a frame later, once the window
	// that sent it has closed; it stays until the answer comes.
	[Fact]
	public void ALockingCommandWaitsBehindTheWaitingScreenOnceItsWindowHasClosed()
	{
		// Hold keeps the request unanswered until it is cleared further down, so the waiting
		// screen can be observed.
		using var server = new CoreTests.Listener { Hold = true };
		Net.BaseUrl = server.Url;
		Net.MonoObject = _ui;
		_ui.SwitchScreen("choice_adventure");
		// The confirm window is open when the command is sent; closing it with MoveScreenBack lets
		// the waiting screen appear on the next frame.
		MessagesController.ShowConfirm("sure?", null);
		var cmd = new LockingCmd();
		cmd.DoIt();
		_ui.MoveScreenBack();
		Engine.Frame();
		Assert.Equal("waiting", _ui.GetCurScreen().name);

		server.Hold = false;
		// Polls up to 1000 frames with a 5 ms sleep each, roughly five seconds, for the answer to
		// arrive.
		for (var i = 0; i < 1000 && !cmd.IsComplete; i++)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
		Assert.True(cmd.IsComplete);
		// Once the answer is in, the waiting screen is gone and the adventure screen is current
		// again.
		Assert.Equal("choice_adventure", _ui.GetCurScreen().name);
	}

	/// <summary>
	/// A NetCommand whose NeedLock, set in the constructor, makes sending it bring up the waiting
	/// screen.
	/// </summary>
	private class LockingCmd : NetCommand
	{
		public LockingCmd()
		{
			NeedLock = true;
		}

		public override string GetUrl()
		{
			return "lock";
		}
	}

	[Fact]
	public void ConfirmRunsTheChosenHandlerAndGoesBack()
	{
		_ui.SwitchScreen("choice_adventure");
		var answers = new List<string>();
		MessagesController.ShowConfirm("sure?", () => answers.Add("yes"));
		var confirm = _ui.GetScreen<ConfirmWindow>("confirm");
		Assert.Same(confirm, _ui.GetCurScreen());
		// The confirm window opens over the adventure screen, which stays visible, and its repeat
		// button is hidden for a plain confirm.
		Assert.True(_ui.GetScreen("choice_adventure").Visible);
		Assert.False(confirm.GetButton("repeat").Obj.gameObject.activeSelf);

		// HostClick on yes runs the given handler exactly once, after which the window goes back
		// and is destroyed.
		confirm.GetButton("btn_yes").Obj.HostClick();
		Assert.Equal(new[] { "yes" }, answers);
		Assert.Equal("choice_adventure", _ui.GetCurScreen().name);
		Assert.True(confirm == null);
	}

	[Fact]
	public void TheTutorialResumesAtTheSavedStep()
	{
		// A new UserInfo starts at the Start step, a saved "Island" resumes there, and "-" ends
		// the main tutorial with both actions empty.
		DataStorage.UserInfo = new UserInfo();
		var tutorial = new Tutorial { UI = _ui };
		tutorial.Load();
		Assert.True(tutorial.IsMainTutorial);
		Assert.Equal("Start", tutorial.GetCuAction());
		Assert.Equal("Placement", tutorial.GetNextAction());

		DataStorage.UserInfo.Tutor = "Island";
		tutorial.Load();
		Assert.Equal("Island", tutorial.GetCuAction());
		Assert.Equal("Hero", tutorial.GetNextAction());

		DataStorage.UserInfo.Tutor = "-";
		tutorial.Load();
		Assert.False(tutorial.IsMainTutorial);
		Assert.Equal(string.Empty, tutorial.GetCuAction());
		Assert.Equal(string.Empty, tutorial.GetNextAction());

		// IsDopTutorComplete reads the static prefs: "TutorShip" set to "1" marks Ship done, while
		// Equip has no entry. Adding Cadaver twice still leaves extra tutors queued.
		DataStorage.UserPrefs = new Dictionary<string, string> { { "TutorShip", "1" } };
		Assert.True(Tutorial.IsDopTutorComplete(DopTutors.Ship));
		Assert.False(Tutorial.IsDopTutorComplete(DopTutors.Equip));
		tutorial.AddDopTutor(DopTutors.Cadaver);
		tutorial.AddDopTutor(DopTutors.Cadaver);
		Assert.True(tutorial.HaveDopTutors);
	}

	[Fact]
	public void ATalkingHeadWaitsForItsScreenAndEndsOnAClick()
	{
		// At "Recruit" the talking head stays hidden until a screen named "island" is current, and
		// each step needs its own call to DoUpdate.
		DataStorage.UserInfo = new UserInfo { Tutor = "Recruit" };
		var tutorial = new Tutorial { UI = _ui };
		tutorial.Load();
		tutorial.DoUpdate();
		var head = _ui.GetScreen<SpokenHead>("spoken_head");
		Assert.False(head.Visible);

		var island = new GameObject("island").AddComponent<GuiScreen>();
		island.transform.SetParent(_ui.transform);
		_ui.Add("island", island);
		_ui.SwitchScreen("island");
		tutorial.DoUpdate();
		Assert.True(head.Visible);
		tutorial.DoUpdate();
		Assert.Equal("Recruit", tutorial.GetCuAction());

		// A click on the head's "dark" part closes it, and the next DoUpdate moves to WaitRecruit,
		// with Finish after it.
		head.GetButton("dark").Obj.HostClick();
		tutorial.DoUpdate();
		Assert.False(head.Visible);
		Assert.Equal("WaitRecruit", tutorial.GetCuAction());
		Assert.Equal("Finish", tutorial.GetNextAction());
	}
}
