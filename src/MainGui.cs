/*
 * Drives the startup scene. After a 0.2 second pause it forces a garbage collection and an
 * unused-asset unload, then waits for DataLoader and either starts the tutorial or loads the scene
 * named in LoadScene.
 */
using System;
using UnityEngine;

public class MainGui : MonoBehaviour
{
	public static string LoadScene = "Island";

	private bool _started;

	private readonly Tutorial _tutorial = new Tutorial();

	private float _wait = 0.2f;

	private void Start()
	{
		_wait = 0.2f;
		// Drops to the lowest quality level on devices reporting under 600 MB of system memory.
		if (SystemInfo.systemMemorySize < 600 && QualitySettings.GetQualityLevel() > 0)
		{
			QualitySettings.SetQualityLevel(0);
		}
	}

	private void Update()
	{
		if (_wait > -0.5f)
		{
			_wait -= Time.deltaTime;
			if (_wait < 0f)
			{
				_wait = -1f;
				Helper.Log("garbage collect");
				GC.Collect();
				Helper.Log("cleanup resources");
				Resources.UnloadUnusedAssets();
			}
		}
		else
		{
			if (!DataLoader.IsLoaded || _started)
			{
				return;
			}
			_started = true;
			_tutorial.Load();
			if (_tutorial.GetCuAction() == "Start")
			{
				_tutorial.DoUpdate();
				return;
			}
			if (LoadScene == "Battle")
			{
				LoadScene = "Battle0";
			}
			Helper.Log("loading: " + LoadScene);
			Application.LoadLevel(LoadScene);
		}
	}
}
