// The engine's part of the start: the scene list, the scenes built from example/Scenes, the frames and a person's commands.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	// Frames run after each command, so that its effect shows.
	private const int Settle = 10;

	// Reads the settings, registers the scenes and loads the first one.
	public static void Setup(string[] args)
	{
		for (var i = 0; i + 1 < args.Length; i += 2)
		{
			var value = args[i + 1];
			switch (args[i])
			{
				case "--server":
					Net.BaseUrl = value.TrimEnd('/') + "/";
					break;
				case "--chat":
					Net.ChatHost = value.Split(':')[0];
					Net.ChatPort = int.Parse(value.Split(':')[1]);
					break;
				case "--player":
					UM_GameServiceManager.LocalPlayerId = value;
					break;
				case "--save":
					Saver.FilePath = value;
					break;
				default:
					throw new ArgumentException("unknown setting " + args[i]);
			}
		}
		Engine.Scenes = new[] { "Loading", "Island", "Adventures", "Battle0", "Battle2", "Battle4", "Battle_arena2" }.ToList();
		Engine.SceneBuilder = name => ViewLoader.LoadFile(Path.Combine(Engine.ContentRoot, "example", "Scenes", name + ".view"));
		Engine.LoadScene(Engine.Scenes[0]);
	}

	// Runs frames in real time, so that answers from the server arrive between them.
	public static void Frames(int count)
	{
		for (var i = 0; i < count && !Engine.QuitRequested; i++)
		{
			Engine.Frame();
			Input.EndFrame();
			Thread.Sleep(5);
		}
	}

	// Carries out one command line; false when the game should end.
	public static bool Run(string line)
	{
		var words = line.Trim().Split(' ', 3);
		switch (words[0])
		{
			case "click":
				var button = Find<Button>(words[1]);
				var toggle = Find<Toggle>(words[1]);
				if (button != null ? !button.HostClick() : toggle == null || !toggle.HostClick())
					Console.WriteLine("no button to click at " + words[1]);
				break;
			case "tap":
				Tap(words[1]);
				break;
			case "drag":
				Drag(words[1], words.Length > 2 ? words[2] : string.Empty);
				break;
			case "slide":
				var slider = Find<Slider>(words[1]);
				if (slider == null)
					Console.WriteLine("no slider at " + words[1]);
				else
					slider.value = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
				break;
			case "type":
				var input = Find<InputField>(words[1]);
				if (input == null)
					Console.WriteLine("no input field at " + words[1]);
				else
				{
					input.text = words.Length > 2 ? words[2] : string.Empty;
					input.onEndEdit.Invoke(input.text);
				}
				break;
			case "frames":
				Frames(int.Parse(words[1]));
				break;
			case "show":
				Console.Write(TextRenderer.Render());
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: click <path>, tap <path>, drag <path> <path>, slide <path> <value>, type <path> <text>, frames <n>, show, quit");
				return true;
		}
		// Then on while the server has not answered (a minute at most), so that the whole effect shows.
		for (int quiet = 0, i = 0; quiet < Settle && i < 1800 && !Engine.QuitRequested; quiet = WWW.InFlight > 0 ? 0 : quiet + 1, i++)
			Frames(1);
		return !Engine.QuitRequested;
	}

	private static T Find<T>(string path) where T : Component
	{
		var go = TextRenderer.Find(path);
		return go == null ? null : go.GetComponent<T>();
	}

	// A tap as the game reads it: the pointer goes down on the collider in one frame and up on it in the next, without moving.
	private static void Tap(string path)
	{
		var collider = Find<Collider>(path);
		if (collider == null)
		{
			Console.WriteLine("nothing to tap at " + path);
			return;
		}
		Physics.HostTarget = collider;
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Input.PressMouse(0);
		Frames(1);
		Input.ReleaseMouse(0);
		Frames(1);
		Physics.HostTarget = null;
	}

	// A drag as the game reads it: down on the first object (its 3D collider, or the 2D one of a button), moved onto the
	// 3D collider of the second in the next frame, and up there a frame later.
	private static void Drag(string from, string to)
	{
		var start = TextRenderer.Find(from);
		var end = Find<Collider>(to);
		if (start == null || end == null)
		{
			Console.WriteLine("nothing to drag from " + from + " to " + to);
			return;
		}
		Physics.HostTarget = start.GetComponent<Collider>();
		Physics.HostTarget2D = start.GetComponent<Collider2D>();
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Input.PressMouse(0);
		Frames(1);
		Physics.HostTarget = end;
		Physics.HostTarget2D = null;
		Input.mousePosition += new Vector3(Screen.width / 10f, 0f, 0f);
		Frames(2);
		Input.ReleaseMouse(0);
		Frames(1);
		Physics.HostTarget = null;
	}
}
