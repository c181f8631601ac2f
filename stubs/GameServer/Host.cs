// Stand-in server: the HTTP listener on 127.0.0.1 and the chat relay, started together; usable in-process.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Host : IDisposable
    {
        private readonly HttpListener _http = new HttpListener();
        private readonly Game _game;
        private readonly ChatRelay _chat;

        public Host(int httpPort, int chatPort, string seasonedPlayerId, string dataDir = null)
        {
            _game = new Game(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data"), seasonedPlayerId);
            _chat = new ChatRelay(chatPort);
            _http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            _http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _http.Close();
            _chat.Dispose();
        }

        /// <summary>Every answer is JSON, never gzip; a failed request gets an error status and {"Error": text}.</summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _http.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
                {
                    return;
                }
                string body;
                try
                {
                    body = _game.Answer(ctx.Request.Url.AbsolutePath, ctx.Request.QueryString["DeviceID"]);
                }
                catch (Exception e)
                {
                    ctx.Response.StatusCode = e is GameError g ? g.Status : 500;
                    body = new JsonObject { ["Error"] = e.Message }.ToJsonString();
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes);
                ctx.Response.Close();
            }
        }
    }
}
