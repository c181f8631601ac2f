using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Job 1, the start: the Loading scene that the example builds signs in, loads the player from the
// server stand-in and opens the island; with no server the game stays on the Loading scene.
[Collection("Game")]
public class StartupTests : IDisposable
{
	// Leaves no scene, kept objects included, to the next test.
	public void Dispose()
	{
		foreach (var root in Engine.Roots)
			UnityEngine.Object.DestroyImmediate(root);
	}

	[Fact]
	public void LoadsTheSeasonedPlayerAndShowsTheIslandHud()
	{
		var port = FreePort();
		using (new GameServer.Host(port, FreePort(), "captain"))
		{
			// The repo's Resources and example/Scenes.
			Engine.ContentRoot = null;
			Host.Setup(new[] { "--server", "http://127.0.0.1:" + port, "--player", "captain" });
			for (var i = 0; i < 600 && TextRenderer.Find("ui/island") == null; i++)
				Host.Frames(1);
			Host.Frames(2);
		}
		var player = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "player", "seasoned.json")));
		var screen = TextRenderer.Render();
		Assert.True(DataLoader.IsLoaded);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("txt_name  \"" + player["User"]["Name"] + "\"", screen);
		Assert.Contains("wood  slider=" + player["UserRes"]["Wood"] + " of 0..", screen);
		Assert.Contains("txt_gold_val  \"" + player["UserRes"]["Gold"] + "\"", screen);
		Assert.Contains("[click ui/island/btn_battle]", screen);
	}

	// A fresh process, as the loader's state lasts for the whole process.
	[Fact]
	public void StaysOnTheLoadingSceneWhenTheServerIsDown()
	{
		var start = new ProcessStartInfo("dotnet", "Example.dll --server http://127.0.0.1:" + FreePort())
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		};
		using (var example = Process.Start(start))
		{
			example.StandardInput.Write("frames 60\nshow\nquit\n");
			example.StandardInput.Close();
			var log = example.StandardOutput.ReadToEnd();
			example.WaitForExit();
			Assert.Contains("Net error", log);
			Assert.DoesNotContain("loading: Island", log);
			Assert.DoesNotContain("txt_name", log);
		}
	}

	private static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}
