// Stand-in server: a request that cannot be done, answered with an HTTP error status.
namespace GameServer
{
    sealed class GameError : Exception
    {
        public GameError(string message, int status = 400) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }
}
