/*
 * Declares the socket server: start and stop it, send text to one extension socket by id, and
 * raise events for instance messages, other messages and disconnects.
 */
namespace WebMessagingHost;

public interface IWebSocketServer
{
    event EventHandler<ConnectionMessage>? OnInstanceMessageReceived;
    event EventHandler<ConnectionMessage>? OnMessageReceived;
    event EventHandler<string>? OnDisconnect;

    Task SendDataToExtensionAsync(string socketId, string sourceMessage);
    Task StartServerAsync();
    void StopServer();
}
