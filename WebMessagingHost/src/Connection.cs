using System.Net.WebSockets;

namespace WebMessagingHost;

/// <summary>
/// An extension's socket: Free until a service message binds it to an instance (Direct)
/// </summary>
public class Connection
{
    public Connection(string id, WebSocket socket)
    {
        Id = id;
        Socket = socket;
    }

    public string Id { get; }

    public WebSocket Socket { get; }

    public ConnectionMode Mode { get; set; } = ConnectionMode.Free;
}
