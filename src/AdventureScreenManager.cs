/*
 * Runs the adventure map scene: it sets up music and sounds from the options, builds the
 * "adventure" screen as an Adventures component, and, once data has loaded, enables the act, puts
 * the camera on the act's spline and opens that screen. While camera dragging is enabled, each
 * frame it checks pointer presses and releases to find which AdventureView was tapped. An
 * adventure's OnClick runs only when the press and release land on the same view.
 */
using UnityEngine;

internal class AdventureScreenManager : ScreenManager
{
	private AdventureView _touchDownAdventure;

	private CameraIsland _camera;

	public ActView Act;

	public AudioSource Music;

	protected override void OnStart()
	{
		base.OnStart();
		// When sounds are off, every AudioSource not named "Music" is disabled, so the music
		// follows only the music option.
		Music.volume = 0.5f;
		if (Options.Instance.MusicOn)
		{
			Music.Play();
		}
		if (!Options.Instance.SoundsOn)
		{
			AudioSource[] sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
			foreach (AudioSource audioSource in sources)
			{
				if (audioSource.name != "Music")
				{
					audioSource.enabled = false;
				}
			}
		}
	}

	protected override GuiScreen CreateScreen(string screenName, GameObject sample = null)
	{
		GuiScreen guiScreen = null;
		if (sample == null)
		{
			sample = ResourcesStorage.GetScreen(screenName);
		}
		// Only "adventure" gets the Adventures type here; any other name, or a missing sample,
		// falls through to the base factory.
		if (sample != null && screenName == "adventure")
		{
			guiScreen = Helper.Clone<Adventures>(sample, base.transform);
		}
		if (guiScreen != null)
		{
			guiScreen.name = screenName;
			Add(screenName, guiScreen);
			return guiScreen;
		}
		return base.CreateScreen(screenName, sample);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Runs the setup once: after it _camera is set, so this branch is skipped on later frames.
		if (_camera == null && DataLoader.IsLoaded)
		{
			_camera = Camera.main.GetComponent<CameraIsland>();
			Act.gameObject.SetActive(value: true);
			Act.Enable();
			_camera.SetSpline(Act.CameraSpline);
			SwitchScreen("adventure");
		}
		// DragEnabled gates taps, so screens that turn dragging off, such as adventure info, block
		// map clicks.
		if (_camera != null && _camera.DragEnabled)
		{
			ProcessTouch();
		}
	}

	private AdventureView RayCastAdventure()
	{
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hitInfo, 3000f))
		{
			// Taps on these colliders count as empty space and clear the pressed adventure.
			if (hitInfo.collider.name == "unselect" || hitInfo.collider.name == "water")
			{
				return null;
			}
			if (hitInfo.collider.name == "btn_gather")
			{
				return null;
			}
			Transform parent = hitInfo.collider.transform.parent;
			if (parent != null)
			{
				return parent.GetComponent<AdventureView>();
			}
		}
		return null;
	}

	private void ProcessTouch()
	{
		GuiScreen curScreen = GetCurScreen();
		string curScreenName = ((curScreen != null) ? GetCurScreen().name : string.Empty);
		// Presses are only recorded on the "adventure" screen and when no GUI button took the
		// touch.
		if (Input.GetMouseButtonDown(0) && !ButtonAnims.IsTouched && curScreenName == "adventure")
		{
			_touchDownAdventure = RayCastAdventure();
		}
		if (Input.GetMouseButtonUp(0) && !ButtonAnims.IsTouched && curScreenName == "adventure" && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hitInfo, 30000f))
		{
			Transform parent = hitInfo.collider.transform.parent;
			if (parent != null)
			{
				AdventureView adventureView = parent.GetComponent<AdventureView>();
				// A release over a view that was not the pressed one is ignored; a press on empty
				// space stores null, which the null check here never matches.
				if (adventureView != null && adventureView.CanClick && adventureView == _touchDownAdventure)
				{
					adventureView.OnClick(adventureView);
				}
			}
		}
	}
}
