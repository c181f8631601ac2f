using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;

// The job tests' set-up: the server stand-in in-process on free loopback ports, and the example played
// against it in its own process. Public, as xunit's test classes that derive from it must be.
public abstract class GameRun : IDisposable
{
	// Time for the game to load before a test's commands.
	protected const string Start = "frames 300\n";
	protected readonly int _port = FreePort();
	protected readonly int _chatPort = FreePort();
	protected readonly string _save = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
	protected GameServer.Host _server;
	private readonly string _player;

	// The server knows the seasoned player; the game signs in as the player, the same unless given.
	protected GameRun(string seasoned, string player = null)
	{
		_player = player ?? seasoned;
		_server = new GameServer.Host(_port, _chatPort, seasoned);
	}

	// The game's settings as the README gives them.
	protected string Settings => "--server http://127.0.0.1:" + _port + " --chat 127.0.0.1:" + _chatPort + " --player " + _player + " --save " + _save;

	public virtual void Dispose()
	{
		_server.Dispose();
		File.Delete(_save);
		foreach (var root in Engine.Roots)
			UnityEngine.Object.DestroyImmediate(root);
	}

	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static Process Launch(string settings)
	{
		return Process.Start(new ProcessStartInfo("dotnet", "Example.dll " + settings)
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		});
	}

	// Gives the game all its input and returns what it printed.
	public static string Run(string settings, string input)
	{
		using var game = Launch(settings);
		game.StandardInput.Write(input);
		game.StandardInput.Close();
		var log = game.StandardOutput.ReadToEnd();
		game.WaitForExit();
		return log;
	}

	// Starts the game, gives it the commands once the island is up, and returns what it printed.
	protected string Play(string commands)
	{
		return Run(Settings, Start + commands + "\nquit\n");
	}

	// The DeviceID the game sends for the player.
	protected string DeviceId => "?DeviceID=" + Net.Md5Sum("BriveLio" + _player);

	// The server's tables for the player.
	protected JsonNode Get(string path)
	{
		using var http = new HttpClient();
		return JsonNode.Parse(http.GetStringAsync("http://127.0.0.1:" + _port + "/" + path + DeviceId).Result);
	}

	// What each show printed, [0] being the log before the first.
	protected static string[] Shows(string log)
	{
		return log.Split("\nui\n");
	}

	// One screen of a show: from its line to the next screen or scene root.
	protected static string Screen(string show, string name)
	{
		show = "\n" + show;
		var start = show.IndexOf("\n  " + name + "\n", StringComparison.Ordinal);
		var end = start;
		do
			end = show.IndexOf('\n', end + 1);
		while (end > 0 && end + 4 < show.Length && show[end + 3] == ' ');
		return end < 0 ? show.Substring(start) : show.Substring(start, end - start);
	}
}
