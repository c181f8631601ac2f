using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the screens a ScreenManager shows. Every Button under the screen, also in panels that
/// start hidden, reports its clicks to OnBtnClick.
/// </summary>
internal class GuiScreen : MonoBehaviour
{
	/// <summary>
	/// Set on the prefab of a screen that covers the whole view, so the island behind is not drawn.
	/// </summary>
	public bool IsFullscreen;

	protected ScreenManager _manager;

	/// <summary>
	/// The second and third words of the "name data number" string the screen was opened with.
	/// </summary>
	protected string _showTag;

	protected int _showParam;

	protected Action _handler0;

	protected Action _handler1;

	protected readonly List<xButton> _buttons = new List<xButton>();

	/// <summary>
	/// The screen is moved to the centre of its manager when registered. Screens placed in the scene
	/// clear it to keep their place.
	/// </summary>
	protected bool _reposition = true;

	/// <summary>
	/// An overlay: the screen under it stays visible.
	/// </summary>
	public bool IsOver { get; protected set; }

	public bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	protected virtual void Awake()
	{
		foreach (Button button in GetComponentsInChildren<Button>(true))
		{
			_buttons.Add(new xButton(OnBtnClick, button));
		}
		// Callers activate a new screen and set it up at once, so its own set-up runs here.
		OnStart();
		OnLangChanged();
	}

	protected virtual void OnStart()
	{
	}

	public void SetManager(ScreenManager manager)
	{
		_manager = manager;
		if (_reposition)
		{
			transform.localPosition = Vector3.zero;
		}
	}

	public void SetupShowingParams(string showTag, int showParam)
	{
		_showTag = showTag;
		_showParam = showParam;
	}

	public void SetHandlers(Action handler0, Action handler1)
	{
		_handler0 = handler0;
		_handler1 = handler1;
	}

	public virtual void OnShow()
	{
	}

	public virtual void OnHide()
	{
	}

	/// <summary>
	/// Every Localized text under the screen, also in hidden panels, takes the current language.
	/// </summary>
	public virtual void OnLangChanged()
	{
		foreach (Localized text in GetComponentsInChildren<Localized>(true))
		{
			text.OnLangChanged();
		}
	}

	public T GetChild<T>(string childName) where T : Component
	{
		return Helper.GetChild<T>(gameObject, childName);
	}

	public xButton GetButton(string buttonName)
	{
		return _buttons.FirstOrDefault(x => x.Obj.name == buttonName);
	}

	/// <summary>
	/// Close and back buttons return to the previous screen; other names are the subclass's.
	/// </summary>
	public virtual void OnBtnClick(Button btn)
	{
		if (btn.name == "btn_close" || btn.name == "btn_back")
		{
			_manager.MoveScreenBack();
		}
	}
}
