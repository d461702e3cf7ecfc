using System.Net.WebSockets;

namespace WebMessagingHost;

/// <summary>
/// One text message received on a socket
/// </summary>
public class ConnectionMessage : EventArgs
{
    public ConnectionMessage(WebSocket socket, string socketId, string message)
    {
        Socket = socket;
        SocketId = socketId;
        Message = message;
    }

    public WebSocket Socket { get; }

    public string SocketId { get; }

    public string Message { get; }
}
