using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the tutorial script Resources/Tutorial/main.json: first the "Main" steps from the one saved
/// in UserInfo.Tutor, then the queued extra tutorials, each a list named after its DopTutors value.
/// A step waits until its "Screen" (if any) is the current screen, loads its "Scene" or switches to
/// its "Switch" screen (if any), starts its "Actions" together and ends when all have finished.
/// An action is the Tutor* class named by "Type" after the prefix, built from its own node.
/// </summary>
internal class Tutorial
{
	public ScreenManager UI;

	private utils.JSONNode _script;

	private utils.JSONArray _main;

	/// <summary>
	/// Index of the current main step; past the end once the main tutorial is done.
	/// </summary>
	private int _step;

	/// <summary>
	/// Index of the current step of the first queued extra tutorial.
	/// </summary>
	private int _dopStep;

	private readonly List<DopTutors> _dopTutors = new List<DopTutors>();

	/// <summary>
	/// The actions of the running step; null between steps.
	/// </summary>
	private List<TutorAction> _actions;

	public Tutorial()
	{
		Instance = this;
	}

	public static Tutorial Instance { get; private set; }

	public bool IsLoaded { get; private set; }

	public bool IsMainTutorial
	{
		get { return IsLoaded && _step < _main.Count; }
	}

	public bool HaveDopTutors
	{
		get { return _dopTutors.Count > 0; }
	}

	/// <summary>
	/// An empty saved step starts from the first; "-" or a name the script lacks means done.
	/// </summary>
	public void Load()
	{
		_script = utils.JSON.Parse(Resources.Load<TextAsset>("Tutorial/main").text);
		_main = _script.GetArray("Main");
		string saved = DataStorage.UserInfo.Tutor;
		_step = 0;
		while (!string.IsNullOrEmpty(saved) && _step < _main.Count && _main[_step].GetKey("Name") != saved)
		{
			_step++;
		}
		IsLoaded = true;
	}

	/// <summary>
	/// The name of the current main step, empty when the main tutorial is done.
	/// </summary>
	public string GetCuAction()
	{
		return GetMainStepName(_step);
	}

	public string GetNextAction()
	{
		return GetMainStepName(_step + 1);
	}

	private string GetMainStepName(int idx)
	{
		return IsMainTutorial && idx < _main.Count ? _main[idx].GetKey("Name") : string.Empty;
	}

	public void DoUpdate()
	{
		if (!IsLoaded)
		{
			return;
		}
		if (_actions == null)
		{
			utils.JSONNode step = GetCurStep();
			if (step == null || !IsOnScreen(step.GetKey("Screen")))
			{
				return;
			}
			StartStep(step);
		}
		else
		{
			foreach (TutorAction action in _actions)
			{
				action.DoUpdate();
			}
		}
		bool finished = _actions.All(x => x.IsFinished());
		// A pausing action stops game time while it runs; the battle manager sets its own scale
		// again each frame before this runs.
		if (_actions.Any(x => x.Pause))
		{
			Time.timeScale = finished ? 1f : 0f;
		}
		if (finished)
		{
			_actions = null;
			NextStep();
		}
	}

	private utils.JSONNode GetCurStep()
	{
		utils.JSONArray steps = IsMainTutorial ? _main : HaveDopTutors ? _script.GetArray(_dopTutors[0].ToString()) : null;
		int idx = IsMainTutorial ? _step : _dopStep;
		return steps != null && idx < steps.Count ? steps[idx] : null;
	}

	private bool IsOnScreen(string screen)
	{
		return string.IsNullOrEmpty(screen) || (UI != null && UI.GetCurScreen() != null && UI.GetCurScreen().name == screen);
	}

	private void StartStep(utils.JSONNode step)
	{
		_actions = new List<TutorAction>();
		utils.JSONArray actions = step.GetArray("Actions");
		for (int i = 0; i < actions.Count; i++)
		{
			TutorAction action = (TutorAction)Activator.CreateInstance(Type.GetType("Tutor" + actions[i].GetKey("Type")), actions[i]);
			action.Pause = actions[i].GetBool("Pause", false);
			_actions.Add(action);
		}
		if (!string.IsNullOrEmpty(step.GetKey("Scene")))
		{
			Application.LoadLevel(step.GetKey("Scene"));
		}
		if (!string.IsNullOrEmpty(step.GetKey("Switch")))
		{
			UI.SwitchScreen(step.GetKey("Switch"));
		}
		foreach (TutorAction action in _actions)
		{
			action.DoStart();
		}
	}

	/// <summary>
	/// The end of an extra tutorial's list marks it completed and starts the next queued one.
	/// </summary>
	private void NextStep()
	{
		if (IsMainTutorial)
		{
			_step++;
			return;
		}
		_dopStep++;
		if (_dopStep >= _script.GetArray(_dopTutors[0].ToString()).Count)
		{
			SetDopTutorCompleted(_dopTutors[0]);
			_dopTutors.RemoveAt(0);
			_dopStep = 0;
		}
	}

	public void AddDopTutor(DopTutors tutor)
	{
		if (!_dopTutors.Contains(tutor))
		{
			_dopTutors.Add(tutor);
		}
	}

	/// <summary>
	/// Queues the extra tutorials that the player's state calls for: the ship one once there is a
	/// ship, the equipment one once an item lies unused. Recruit and cadaver are queued by screens.
	/// </summary>
	public static void CheckDopTutors()
	{
		if (!IsDopTutorComplete(DopTutors.Ship) && DataStorage.UserShips.Ships.Count > 0)
		{
			Instance.AddDopTutor(DopTutors.Ship);
		}
		if (!IsDopTutorComplete(DopTutors.Equip) && DataStorage.UserInventory.CountUnequipedItems() > 0)
		{
			Instance.AddDopTutor(DopTutors.Equip);
		}
	}

	public static bool IsDopTutorComplete(DopTutors tutor)
	{
		return DataStorage.GetUserPrefs("Tutor" + tutor, 0) > 0;
	}

	public static void SetDopTutorCompleted(DopTutors tutor)
	{
		new CmdSetPrefs("Tutor" + tutor, 1).DoIt();
	}

	/// <summary>
	/// The first active scene object with the name, or null.
	/// </summary>
	public static Transform FindObject(string objectName)
	{
		return string.IsNullOrEmpty(objectName) ? null : UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(x => x.name == objectName);
	}
}
