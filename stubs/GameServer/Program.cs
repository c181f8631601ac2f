// Stands in for the game server: a console program on 127.0.0.1 that serves the client's HTTP paths and the chat.
namespace GameServer
{
    static class Program
    {
        /// <summary>--port (HTTP, 8080), --chat-port (8081), --seasoned (the sign-in player id that gets the seasoned tables).</summary>
        static int Main(string[] args)
        {
            int port = 8080, chatPort = 8081;
            string seasoned = null;
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(value, out port) || args[i] == "--chat-port" && int.TryParse(value, out chatPort))
                    continue;
                if (args[i] == "--seasoned" && value != null)
                {
                    seasoned = value;
                    continue;
                }
                Console.Error.WriteLine("usage: GameServer [--port 8080] [--chat-port 8081] [--seasoned <playerId>]");
                return 2;
            }
            using var host = new Host(port, chatPort, seasoned);
            Console.WriteLine("game server on http://127.0.0.1:" + port + "/, chat on 127.0.0.1:" + chatPort + (seasoned != null ? ", seasoned player " + seasoned : string.Empty));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
