// Stand-in server: the chat relay. Frames are a 4-byte big-endian length and JSON; {"login":1} joins, and
// every chat line goes to every joined client, the sender too, stamped with the server's Unix time.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class ChatRelay : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly List<NetworkStream> _joined = new List<NetworkStream>();

        public ChatRelay(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_joined)
            {
                foreach (var s in _joined)
                    s.Close();
                _joined.Clear();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Read(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException or ObjectDisposedException)
            {
            }
        }

        private void Read(TcpClient client)
        {
            var stream = client.GetStream();
            var head = new byte[4];
            try
            {
                while (true)
                {
                    stream.ReadExactly(head);
                    var body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
                    stream.ReadExactly(body);
                    JsonNode msg;
                    try
                    {
                        msg = JsonNode.Parse(Encoding.UTF8.GetString(body));
                    }
                    catch (JsonException)
                    {
                        continue;
                    }
                    if (msg?["login"] != null)
                    {
                        lock (_joined)
                            _joined.Add(stream);
                    }
                    else if (msg?["msg"] != null)
                    {
                        // The relay's clock stamps each line, in the Unix seconds the client shows.
                        msg["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        Broadcast(msg.ToJsonString());
                    }
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException or OverflowException)
            {
            }
            finally
            {
                lock (_joined)
                    _joined.Remove(stream);
                client.Close();
            }
        }

        /// <summary>The default encoder escapes every non-ASCII character, so bytes and chars agree for the client's reader.</summary>
        private void Broadcast(string json)
        {
            var body = Encoding.UTF8.GetBytes(json);
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            lock (_joined)
            {
                foreach (var s in _joined.ToList())
                {
                    try
                    {
                        s.Write(frame);
                    }
                    catch (Exception e) when (e is IOException or ObjectDisposedException)
                    {
                        _joined.Remove(s);
                    }
                }
            }
        }
    }
}
