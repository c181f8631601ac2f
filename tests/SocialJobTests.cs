/*
 * Each test builds a script of text commands, runs the game once or twice through Play, splits
 * what it printed with Shows and checks the text of the screens, then reads the server's tables
 * with Get to see what the game sent. The two in-process tests load a small scene with ViewLoader
 * and drive it with Engine.Frame. They talk to the chat relay, or to a TcpListener standing in for
 * it, through Send and Receive. Both use the same framing: a 4-byte big-endian length, then UTF-8
 * JSON.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Xunit;

// Objectives, achievements, rating, options, chat and shields, played through the example in
// its own process, as a person would, against the server stand-in; then the chat rules in-process.
[Collection("Game")]
public class SocialJobTests : GameRun
{
	public SocialJobTests() : base("salt")
	{
	}

	[Fact]
	public void ObjectivesPayTheirRewardAndResetOnlyWhenTheTimerAllows()
	{
		// The last delete click comes after the reset has started the timer, so it finds no
		// button; the check on the log relies on that.
		var log = Play("click ui/island/btn_achiev\nshow\nclick ui/achiev/content/item(Clone)/btn_reward\nframes 20\nshow\n" +
			"click ui/achiev/content/item(Clone)/btn_delete\nframes 20\nshow\nclick ui/achiev/content/item(Clone)/btn_delete");
		// Skip(1) drops the log printed before the first show, so shows[0] is the first screen
		// printed.
		var shows = Shows(log).Skip(1).ToArray();
		// A done objective marks its button on the island and its row.
		Assert.Contains("btn_achiev  [click ui/island/btn_achiev]\n      ico_notification  image:notification", shows[0]);
		Assert.Contains("item(Clone)\n        bkg_done  image:bkg_done", shows[0]);
		Assert.DoesNotContain("ico_notification", shows[1]);
		// The done objective (a bow, second tier) gives way to the one the player lacks; points 2 + 2.
		Assert.Contains("txt_achiev_points  \"4\"", shows[1]);
		Assert.Contains("txt_achiev_count  \"0/3\"\n        ico_reward  image:wood", shows[1]);
		Assert.Contains("btn_delete", shows[1]);
		// The reset brings the next one in and starts the timer again, so no reset is left.
		Assert.Contains("avatar  image:corsair", shows[2]);
		Assert.DoesNotContain("[click ui/achiev/content/item(Clone)/btn_delete]", shows[2]);
		Assert.Contains("no button to click at ui/achiev/content/item(Clone)/btn_delete", log);
		Assert.Contains("{\"ID\":5,\"Equip\":2", Get("user/inventory").ToJsonString());
	}

	[Fact]
	public void AnAchievementReachedPaysOnceAndMovesToTheDoneRun()
	{
		// The second reward click is meant to miss, since a paid achievement keeps no reward
		// button.
		var log = Play("click ui/island/btn_achiev_old\nclick ui/achiev_old/content/item(Clone)/btn_reward\nframes 20\nshow\n" +
			"click ui/achiev_old/content/item(Clone)/btn_reward");
		var screen = Shows(log)[1];
		Assert.Contains("txt_skull_val  \"155\"", screen);
		// The slice runs from the "Победитель" row up to "Охотник", so it holds only the done
		// achievement's rows; if either text is absent, IndexOf gives -1 and Substring throws.
		var done = screen.IndexOf("Победитель");
		Assert.DoesNotContain("btn_reward", screen.Substring(done, screen.IndexOf("Охотник") - done));
		Assert.Contains("pic_done  image:pic_done", screen.Substring(done, screen.IndexOf("Охотник") - done));
		Assert.Contains("txt_num  \"2.\"\n        txt_name  \"Строитель\"", screen);
		Assert.Contains("no button to click", log);
		Assert.Contains("{\"Achievement\":1,\"Value\":3,\"Done\":true}", Get("user/achievements").ToJsonString());
		Assert.Contains("\"Experience\":400", Get("user").ToJsonString());
	}

	[Fact]
	public void RatingListsPlayersByRatingUnderTheLeagueHeader()
	{
		// A PvP battle left at once is lost: the player's row shows the rating it cost.
		var log = Play(BattleJobTests.Pvp + "click ui/start_pvp/btn_start\nframes 150\nclick ui/placement/btn_start\nclick ui/battle/btn_exit\nclick ui/confirm/btn_yes\nframes 100\nclick ui/result/btn_home\nframes 100\n" +
			"click ui/island/btn_rating\nframes 20\nshow");
		// Substring throws if the rating screen never printed, so a missing screen fails here.
		var screen = log.Substring(log.IndexOf("\n  rating\n"));
		Assert.Contains("txt_name_league  \"Морская лига Бронза\"", screen);
		// The order of names in the printed text is the order of the rows.
		Assert.True(screen.IndexOf("Iron_Hook") < screen.IndexOf("Sea_Witch") && screen.IndexOf("Sea_Witch") < screen.IndexOf("Old_Salt"));
		Assert.Contains("txt_num  \"3\"\n        txt_increment  \"-10\"\n        pic_down  image:pic_down\n        txt_name  \"Old_Salt\"", screen);
		Assert.Contains("txt_num  \"4\"\n        txt_increment  \"\"\n        txt_name  \"Red_Beard\"", screen);
		Assert.Contains("txt_win_battle  \"Побед в боях: 2\"", screen);
	}

	[Fact]
	public void OptionsAndLanguageAreKeptForTheNextStart()
	{
		// The typed name holds a space and quotes; the next run shows it as Jack_'Sparrow', with
		// underscores for spaces and apostrophes for quotes.
		var first = Play("click ui/island/btn_options\nslide ui/option/options/slider_music 0\nslide ui/option/options/slider_sound 0\n" +
			"click ui/option/options/btn_notification_off\nclick ui/option/options/btn_language\nclick ui/option/lang_popup/btn_lang_en\nframes 20\nshow\n" +
			"click ui/option/options/btn_name\ntype ui/option/name_popup/edit_box Jack \"Sparrow\"\nclick ui/option/name_popup/btn_apply\n" +
			"click ui/option/btn_close");
		Assert.Contains("txt_title  \"Settings\"", first);
		Assert.Contains("txt_ language  \"English\"", first);

		// This is a second process with the same save file and server, so anything it shows was
		// kept from the first run.
		var next = Play("click ui/island/btn_options\nshow");
		Assert.Contains("txt_name  \"Jack_'Sparrow'\"", next);
		Assert.Contains("txt_title  \"Town hall\"", next);
		Assert.Contains("txt_title  \"Settings\"", next);
		Assert.Contains("slider_music  slider=0 of 0..100", next);
		Assert.Contains("slider_sound  slider=0 of 0..100", next);
		Assert.Contains("[click ui/option/options/btn_notification_on]", next);
		Assert.DoesNotContain("btn_notification_off", next);
	}

	[Fact]
	public void ChatShowsWhatAnotherClientSays()
	{
		// The game is launched directly rather than through Play, because the other client may
		// speak only after the game's login has reached the relay.
		using var game = Launch(Settings);
		var output = new StringBuilder();
		game.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		game.BeginOutputReadLine();
		game.StandardInput.Write(Start + "click ui/island/btn_chat\n");
		game.StandardInput.Flush();
		// The output grows on another thread, so it is read under its lock.
		bool LoggedIn()
		{
			lock (output)
				return output.ToString().Contains("<<<<< {\"login\":1}");
		}
		// This waits at most 200 × 50 ms, that is 10 s, and goes on even without a login; the
		// final Matches shows whether the line arrived.
		for (var i = 0; i < 200 && !LoggedIn(); i++)
			Thread.Sleep(50);
		using (var other = Join())
		{
			Send(other, "{\"nick\":\"Sea_Witch\",\"msg\":\"ahoy\",\"time\":0,\"id\":99}");
			// The 100 frames give the relayed line time to reach the chat window before show
			// prints it.
			game.StandardInput.Write("frames 100\nshow\nclick ui/chat/btn_close\nquit\n");
			game.StandardInput.Close();
			game.WaitForExit();
		}
		// The pattern accepts any two-digit time, as the shown time depends on the clock rather
		// than on the sent value 0.
		Assert.Matches("txt_chat  \"<color=yellow>Sea_Witch</color> \\(\\d\\d:\\d\\d\\): ahoy\"", output.ToString());
	}

	[Fact]
	public void ShieldsOpenOverTheIslandThatCountsTheShieldDown()
	{
		var log = Play("click ui/island/btn_shield\nshow\nclick ui/shields/btn_close\nshow");
		var shows = Shows(log);
		Assert.Contains("txt_shield_time  \"59m", shows[1]);
		Assert.Contains("[click ui/shields/btn_close]", shows[1]);
		Assert.DoesNotContain("shields", shows[2]);
	}

	// ChatWindow's edit box ends its edit in OnEditBox: the own line comes back from the relay in cyan,
	// quotes turned into apostrophes, another's in yellow; an empty box sends nothing.
	[Fact]
	public void ChatColoursOwnLinesAndSendsNoEmptyOnes()
	{
		// The scene has only an event system, a ScreenManager canvas and a camera, and one frame
		// runs before the chat screen is opened.
		ViewLoader.Load("events EventSystem\nui ScreenManager Canvas\ncamera Camera");
		Engine.Frame();
		DataStorage.UserInfo = new UserData.UserInfo { ID = 7, Name = "Me" };
		Net.ChatHost = "127.0.0.1";
		Net.ChatPort = _chatPort;
		using var other = Join();
		ScreenManager.Instance.SwitchScreen("chat");
		var chat = (ChatWindow)ScreenManager.Instance.GetCurScreen();
		var text = chat.GetChild<Text>("txt_chat");
		// The box is still empty here; the regex later requires the text to begin with the own
		// line, so this call added nothing.
		chat.OnEditBox(null);
		chat.GetChild<InputField>("edit_box_insert").text = "say \"hi\"";
		chat.OnEditBox(null);
		// The pause lets the own line reach the relay first, which keeps the order the regex
		// expects.
		Thread.Sleep(300);
		Send(other, "{\"nick\":\"Sea_Witch\",\"msg\":\"ahoy\",\"time\":0,\"id\":99}");
		// Frames are pumped until the text has two lines, for at most 100 × 20 ms.
		for (var i = 0; i < 100 && text.text.Split('\n').Length < 2; i++)
		{
			Thread.Sleep(20);
			Engine.Frame();
		}
		chat.GetButton("btn_close").Obj.HostClick();
		Assert.Matches("^<color=cyan>Me</color> \\(\\d\\d:\\d\\d\\): say 'hi'\n<color=yellow>Sea_Witch</color> \\(\\d\\d:\\d\\d\\): ahoy$", text.text);
		// Sending also empties the edit box.
		Assert.Equal(string.Empty, chat.GetChild<InputField>("edit_box_insert").text);
	}

	// What the game sends, read where the server stands: the chat window's line in Unix seconds, and the
	// arena room's line with its nickname and text as JSON strings.
	[Fact]
	public void ChatLinesGoOutAsJsonWithTheirUnixTime()
	{
		ViewLoader.Load("events EventSystem\nui ScreenManager Canvas\ncamera Camera");
		Engine.Frame();
		DataStorage.UserInfo = new UserData.UserInfo { ID = 7, Name = "Me" };
		// A bare listener takes the relay's place, so the raw bytes the game sends can be read.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Net.ChatHost = "127.0.0.1";
		Net.ChatPort = ((IPEndPoint)listener.LocalEndpoint).Port;
		ScreenManager.Instance.SwitchScreen("chat");
		var chat = (ChatWindow)ScreenManager.Instance.GetCurScreen();
		// Accept blocks until the chat screen has connected.
		using var relay = listener.AcceptTcpClient();
		chat.GetChild<InputField>("edit_box_insert").text = "hi";
		chat.OnEditBox(null);
		// The time is taken just after sending, and the check allows 60 s either way.
		var now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Assert.Equal("{\"login\":1}", Receive(relay));
		var line = JSON.Parse(Receive(relay));
		chat.GetButton("btn_close").Obj.HostClick();
		Assert.InRange(line.GetLong("time"), now - 60, now + 60);

		// The BattleRoom gets just the children it looks up: two team buttons, the chat text and
		// the edit box.
		var room = ViewLoader.Load("room BattleRoom\n  btn_team0 ArenaCapItem\n  btn_team1 ArenaCapItem\n  txt_chat Text\n  edit_box_insert InputField")[0].GetComponent<BattleRoom>();
		// The arena connection goes to the same listener and is the second connection accepted;
		// after that the listener stops.
		Server.Instance.ConnectToActiveServer("127.0.0.1", Net.ChatPort);
		using var arena = listener.AcceptTcpClient();
		listener.Stop();
		// Quotes and a backslash in both the nickname and the text test JSON escaping; the parsed
		// strings must match them exactly.
		DataStorage.UserInfo.Name = "Me \"Q\" \\";
		room.GetChild<InputField>("edit_box_insert").text = "C:\\x \"y\"";
		room.OnMessage(null);
		var said = JSON.Parse(Receive(arena));
		Server.Instance.Disconnect();
		Assert.Equal(new[] { "Me \"Q\" \\", "C:\\x \"y\"" }, new[] { said["Chat"].GetKey("Nick"), said["Chat"].GetKey("Msg") });
	}

	// One message as the server reads it, waiting at most 10 s.
	private static string Receive(TcpClient client)
	{
		// With the timeout set, a read that waits longer than 10 s throws instead of hanging the
		// test.
		client.ReceiveTimeout = 10000;
		var head = new byte[4];
		client.GetStream().ReadExactly(head);
		// The length is big-endian: a header of 0, 0, 0, 11 gives an 11-byte body such as
		// {"login":1}. ReadExactly then waits for all of it, or throws if the stream ends first.
		var body = new byte[head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]];
		client.GetStream().ReadExactly(body);
		return Encoding.UTF8.GetString(body);
	}

	// A second chat client, as another player's game.
	private TcpClient Join()
	{
		var client = new TcpClient("127.0.0.1", _chatPort);
		// The login goes first, as the game's own first message does, before the relay passes this
		// client any lines.
		Send(client, "{\"login\":1}");
		return client;
	}

	private static void Send(TcpClient client, string json)
	{
		var body = Encoding.UTF8.GetBytes(json);
		// The header matches what Receive expects; for an 11-byte body the header bytes are 0, 0,
		// 0, 11.
		client.GetStream().Write(new[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length });
		client.GetStream().Write(body);
	}
}
