using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The start: the Loading scene that the example builds signs in, loads the player from the
// server stand-in and opens the island; with no server the game stays on the Loading scene.
[Collection("Game")]
public class StartupTests : GameRun
{
	public StartupTests() : base("captain")
	{
	}

	[Fact]
	public void LoadsTheSeasonedPlayerAndShowsTheIslandHud()
	{
		// The repo's Resources and example/Scenes.
		Engine.ContentRoot = null;
		Host.Setup(new[] { "--server", "http://127.0.0.1:" + _port, "--player", "captain" });
		for (var i = 0; i < 600 && TextRenderer.Find("ui/island") == null; i++)
			Host.Frames(1);
		Host.Frames(2);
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
		var log = Run("--server http://127.0.0.1:" + FreePort(), "frames 60\nshow\nquit\n");
		Assert.Contains("Net error", log);
		Assert.DoesNotContain("loading: Island", log);
		Assert.DoesNotContain("txt_name", log);
	}
}
