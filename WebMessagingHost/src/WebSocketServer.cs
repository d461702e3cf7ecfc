/*
 * WebSocket server built on HttpListener. StartServerAsync accepts requests until StopServer stops
 * the listener, handing each one to HandleConnectionAsync without waiting. That method upgrades
 * the request and registers extension sockets with the connection manager under a new GUID id. It
 * then reads whole text messages with ReceiveAsync and raises one of two events per message. When
 * the socket closes, it raises OnDisconnect and unregisters the socket. Sends to an extension look
 * up its socket through the connection manager.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;

namespace WebMessagingHost;

/// <summary>
/// WebSocket server on the address of the "WebSocketServer" settings (Host, Port): a robot instance connects
/// to /instance, a browser extension to any other path
/// </summary>
public class WebSocketServer : IWebSocketServer
{
    private const string InstancePath = "/instance";
    private const int BufferSize = 4096;

    private readonly IConnectionManager _connectionManager;
    private readonly ILogger<WebSocketServer> _logger;
    private readonly HttpListener _listener = new();
    private readonly string _prefix;

    public WebSocketServer(IConnectionManager connectionManager, IConfiguration configuration, ILogger<WebSocketServer> logger)
    {
        _connectionManager = connectionManager;
        _logger = logger;
        var settings = configuration.GetSection("WebSocketServer");
        _prefix = $"http://{settings["Host"]}:{settings["Port"]}/";
        _listener.Prefixes.Add(_prefix);
    }

    public event EventHandler<ConnectionMessage>? OnInstanceMessageReceived;
    public event EventHandler<ConnectionMessage>? OnMessageReceived;
    public event EventHandler<string>? OnDisconnect;

    public async Task SendDataToExtensionAsync(string socketId, string sourceMessage)
    {
        var connection = _connectionManager.GetConnection(socketId);
        // An unknown id gives a null connection, and null != Open is true, so missing and closed
        // sockets both raise NotConnected.
        if (connection?.Socket.State != WebSocketState.Open)
        {
            throw new SocketException((int)SocketError.NotConnected);
        }

        try
        {
            await connection.Socket.SendAsync(Encoding.UTF8.GetBytes(sourceMessage), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException)
        {
            // Send failures are reported as ConnectionReset, so callers need to handle only
            // SocketException.
            throw new SocketException((int)SocketError.ConnectionReset);
        }
    }

    public async Task StartServerAsync()
    {
        try
        {
            _listener.Start();
        }
        catch (HttpListenerException ex)
        {
            _logger.LogError(ex, "Cannot listen on {Prefix}", _prefix);
            throw;
        }

        _logger.LogInformation("Listening on {Prefix}", _prefix);
        // IsListening turns false once StopServer runs; the loop then ends here or through the
        // catch filter below.
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                // Stopping the listener makes this wait fail, and only that failure is swallowed.
                // Any other exception ends StartServerAsync with it.
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                break;
            }

            // Not awaited, so connections are served side by side and the loop returns to
            // accepting at once.
            _ = HandleConnectionAsync(context);
        }
    }

    public void StopServer()
    {
        // A listener that failed to start is closed already
        if (_listener.IsListening)
        {
            _listener.Stop();
        }
    }

    private async Task HandleConnectionAsync(HttpListenerContext context)
    {
        if (!context.Request.IsWebSocketRequest)
        {
            // Plain HTTP requests get status 400 and are closed without a socket.
            context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
            context.Response.Close();
            return;
        }

        // The match is exact and ordinal, so /instance/ or /Instance counts as an extension.
        var isInstance = context.Request.Url?.AbsolutePath == InstancePath;
        var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
        var socketId = Guid.NewGuid().ToString();
        // Instance sockets are never stored in the connection manager, so they cannot be found by
        // id and raise no OnDisconnect.
        if (!isInstance)
        {
            _connectionManager.AddConnection(new Connection(socketId, socket));
        }

        try
        {
            // ReceiveAsync returns null after a close frame, which ends the loop. Each message
            // goes to the event chosen by the path.
            while (await ReceiveAsync(socket) is { } message)
            {
                var connectionMessage = new ConnectionMessage(socket, socketId, message);
                (isInstance ? OnInstanceMessageReceived : OnMessageReceived)?.Invoke(this, connectionMessage);
            }
        }
        catch (WebSocketException ex)
        {
            // An aborted socket ends here. It is logged at trace level only, and finally treats it
            // as a normal disconnect.
            _logger.LogTrace("{SocketId}: {Message}", socketId, ex.Message);
        }
        finally
        {
            if (!isInstance)
            {
                // Raised before removal, so handlers can still look the connection up by socketId.
                OnDisconnect?.Invoke(this, socketId);
                _connectionManager.RemoveConnection(socketId);
            }

            socket.Dispose();
        }
    }

    /// <summary>
    /// The next text message, or null when the socket closes
    /// </summary>
    private static async Task<string?> ReceiveAsync(WebSocket socket)
    {
        // Each message gets a new 4096-byte buffer, and fragments are appended to the stream until
        // EndOfMessage. For example, 10,000 bytes take at least three receives: 4096, 4096 and
        // 1808.
        var buffer = new byte[BufferSize];
        using var stream = new MemoryStream();
        ValueWebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer.AsMemory(), CancellationToken.None);
            // The close is answered with NormalClosure, and any fragments already read are
            // dropped.
            if (result.MessageType == WebSocketMessageType.Close)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                return null;
            }

            stream.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);

        // Every non-close message, binary ones included, is decoded as UTF-8.
        return Encoding.UTF8.GetString(stream.ToArray());
    }
}
