using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using utils;
using Xunit;

// The core that requests and data rest on: JSON as the server sends it, the URL Net builds, the
// command queue's order and failure path, the socket's messages, and the options file.
[Collection("Game")]
public class CoreTests
{
    private enum Kind { None, Sawmill }

    [Fact]
    public void ServerJsonReadsWithDefaults()
    {
        var r = JSON.Parse("{\"Buildings\":[{\"Type\":\"Sawmill\",\"Level\":\"2\"},{\"Type\":\"Castle\"}],\"Time\":1700000000," +
                           "\"Rate\":\"0.5\",\"Done\":true,\"Name\":\"\\u0416 \\\"x\\\"\",\"To\":[[1,-2.5e0]],\"Data\":{\"a\":\"1\",\"b\":2}}");
        var list = r.GetArray("Buildings");
        Assert.Equal(2, list[0].GetInt("Level"));
        Assert.Equal(Kind.Sawmill, list[0].GetEnum("Type", Kind.None));
        Assert.Equal(Kind.None, list[1].GetEnum("Type", Kind.None));
        Assert.Equal(Kind.None, list[1].GetEnum("Missing", Kind.None));
        Assert.Equal(-1, list[1].GetInt("Level", -1));
        Assert.Null(list[2]);
        Assert.Null(r["Missing"]);
        Assert.Empty(r.GetArray("Missing").Childs);
        Assert.Equal(1700000000L, r.GetLong("Time"));
        Assert.Equal(0.5f, r.GetFloat("Rate", 0f));
        Assert.True(r.GetBool("Done", false));
        Assert.Equal("Ж \"x\"", r.GetKey("Name"));
        Assert.Equal("-", r.GetKey("Missing", "-"));
        Assert.Equal(-2.5f, r.GetArray("To")[0].AsArray[1].AsFloat);
        Assert.Equal(new[] { "a=1", "b=2" }, r["Data"].PairChilds.Select(p => p.Key + "=" + (string)p.Value));
        Assert.Null(JSON.Parse("<html>"));
        Assert.Null(JSON.Parse("{\"a\":1"));
    }

    [Fact]
    public void OptionsComeBackFromTheSaveFile()
    {
        Saver.FilePath = Path.GetTempFileName();
        new Saver();
        new Options { Lang = "en", Sfx = 0, MusicOn = false, DeviceId = "Жук" };
        Saver.DoSave();
        Assert.Contains("\\u0416", File.ReadAllText(Saver.FilePath));

        new Saver();
        var options = new Options();
        Saver.Instance.Load();
        Assert.Equal(new object[] { "en", 0, false, true, "Жук" }, new object[] { options.Lang, options.Sfx, options.MusicOn, options.SoundsOn, options.DeviceId });
        File.Delete(Saver.FilePath);
    }

    [Fact]
    public void NetAndTheQueueSendInOrderAndAFailureUndoesTheRest()
    {
        using (var server = new Listener())
        {
            Net.BaseUrl = server.Url;
            Net.DeviceId = "?DeviceID=d1";
            Net.MonoObject = new GameObject("net").AddComponent<Host>();
            JSONNode answer = null;
            Net.Request("user", a => answer = a, "&DeviceType=Handheld");
            Run(() => answer != null);
            Assert.Equal("/user?DeviceID=d1&DeviceType=Handheld", server.Urls[0]);
            Assert.Equal(5, answer.GetInt("Time"));

            var log = new List<string>();
            var cmds = new[] { new Cmd("ok", log), new Cmd("fail", log), new Cmd("late", log) };
            foreach (var cmd in cmds)
                cmd.DoIt();
            Run(() => cmds[1].IsFailed);

            // The one after the failed command is never sent, and it gives its change back too.
            Assert.Equal(new[] { "done ok", "undo fail", "undo late" }, log);
            Assert.Equal(new[] { "/ok?DeviceID=d1", "/fail?DeviceID=d1" }, server.Urls.Skip(1));
            Assert.False(cmds[2].IsComplete);

            // A gzip answer is read as the bytes it unzips to, and no more.
            server.Gzip = true;
            answer = null;
            Net.Request("user", a => answer = a);
            Run(() => answer != null);
            Assert.Equal(5, answer.GetInt("Time"));
        }
    }

    // A socket message may come in pieces, even its 4-byte header, and its length counts UTF-8 bytes.
    [Fact]
    public void ServerReadsMessagesThatComeInPieces()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var server = new Server();
        server.ConnectToActiveServer("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        using (var peer = listener.AcceptTcpClient())
        {
            listener.Stop();
            var frames = Frame("{\"msg\":\"Жук\"}").Concat(Frame("{\"msg\":\"ok\"}")).ToArray();
            var received = new List<string>();
            // Half the header; then up to the end of the Ж; then the rest, with the next message. The
            // pieces come 200 ms apart, so the game reads each on its own.
            var writing = System.Threading.Tasks.Task.Run(() =>
            {
                var start = 0;
                foreach (var end in new[] { 2, 14, frames.Length })
                {
                    peer.GetStream().Write(frames, start, end - start);
                    start = end;
                    Thread.Sleep(200);
                }
            });
            for (var i = 0; i < 1000 && received.Count < 2; i++)
            {
                server.DoUpdate();
                while (server.HaveData)
                    received.Add(server.GetData().GetKey("msg"));
                Thread.Sleep(5);
            }
            writing.Wait();
            server.Disconnect();
            Assert.Equal(new[] { "Жук", "ok" }, received);
        }
    }

    // A message as the socket carries it: a 4-byte big-endian length, then the UTF-8 JSON.
    private static byte[] Frame(string json)
    {
        var body = Encoding.UTF8.GetBytes(json);
        return new[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
    }

    // Frames as the game runs them: ScreenManager.Update drives the queue.
    private static void Run(Func<bool> done)
    {
        for (var i = 0; i < 1000 && !done(); i++)
        {
            Engine.Frame();
            CommandsQueue.DoUpdate();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    private class Host : MonoBehaviour { }

    private class Cmd : NetCommand
    {
        private readonly string _name;
        private readonly List<string> _log;

        public Cmd(string name, List<string> log) { _name = name; _log = log; }

        public override string GetUrl() { return _name; }

        public override void OnComplete(JSONNode answer) { _log.Add("done " + _name); base.OnComplete(answer); }

        public override void Undo() { _log.Add("undo " + _name); }
    }

    // A loopback server that records each URL and fails the paths starting with /fail; while Hold is
    // set, the answers wait, and while Gzip is set, they go gzipped.
    internal sealed class Listener : IDisposable
    {
        private readonly HttpListener _http = new HttpListener();
        public readonly List<string> Urls = new List<string>();
        public readonly string Url;
        public volatile bool Hold;
        public volatile bool Gzip;

        public Listener()
        {
            Url = "http://127.0.0.1:" + GameRun.FreePort() + "/";
            _http.Prefixes.Add(Url);
            _http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // Ends when Dispose closes the listener and GetContext throws.
        private void Serve()
        {
            try
            {
                while (true)
                {
                    var ctx = _http.GetContext();
                    while (Hold)
                        Thread.Sleep(5);
                    Urls.Add(ctx.Request.RawUrl);
                    ctx.Response.StatusCode = ctx.Request.RawUrl.StartsWith("/fail") ? 500 : 200;
                    var body = Encoding.UTF8.GetBytes("{\"Time\":\"5\"}");
                    if (Gzip)
                    {
                        var zipped = new MemoryStream();
                        using (var zip = new GZipStream(zipped, CompressionMode.Compress))
                            zip.Write(body);
                        body = zipped.ToArray();
                        ctx.Response.AddHeader("Content-Encoding", "gzip");
                    }
                    ctx.Response.Close(body, false);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose() { _http.Close(); }
    }
}
