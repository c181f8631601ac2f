// Stands in for the WebSocket wrapper that Server.cs names; nothing creates one, so it never receives.
public class WebSocket
{
    public byte[] Recv()
    {
        return null;
    }
}
