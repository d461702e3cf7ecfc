using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using WebMessagingHost;
using Xunit;

namespace Program.Tests.WebMessagingHost;

/// <summary>
/// The relay started as Program starts it, on a free loopback port written to the appsettings.json of its content root;
/// robot instances and extensions are plain WebSocket clients
/// </summary>
internal sealed class RelayService : IAsyncDisposable
{
    private readonly List<ClientWebSocket> _clients = [];
    private readonly string _contentRoot = Directory.CreateTempSubdirectory("webhost").FullName;
    private IHost _host = null!;
    private int _port;

    /// <param name="busy">A listener that holds the port, left listening</param>
    public static async Task<RelayService> StartAsync(TcpListener? busy = null)
    {
        var service = new RelayService();
        var listener = busy ?? new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        service._port = ((IPEndPoint)listener.LocalEndpoint).Port;
        if (busy is null)
            listener.Stop();
        File.WriteAllText(Path.Combine(service._contentRoot, "appsettings.json"),
            $$"""{"WebSocketServer": {"Host": "127.0.0.1", "Port": {{service._port}} } }""");

        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { ContentRootPath = service._contentRoot });
        builder.Logging.ClearProviders();
        builder.Services.AddWebMessagingHost();
        service._host = builder.Build();
        try
        {
            await service._host.StartAsync();
        }
        catch
        {
            await service.DisposeAsync();
            throw;
        }

        return service;
    }

    public Task StopAsync() => _host.StopAsync();

    /// <summary>
    /// Connects as an extension ("/") or a robot instance ("/instance"), waiting for the server to listen
    /// </summary>
    public async Task<ClientWebSocket> ConnectAsync(string path = "/", int attempts = 50)
    {
        for (var i = 1; ; i++)
        {
            var client = new ClientWebSocket();
            try
            {
                await client.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}{path}"), CancellationToken.None);
                _clients.Add(client);
                return client;
            }
            catch (WebSocketException) when (i < attempts)
            {
                client.Dispose();
                await Task.Delay(100);
            }
        }
    }

    /// <summary>
    /// A robot instance's connection after CreateInstance and its "OK"
    /// </summary>
    public async Task<ClientWebSocket> CreateInstanceAsync(string instanceId)
    {
        var instance = await ConnectAsync("/instance");
        await SendAsync(instance, $$"""{"MessageType": "CreateInstance", "InstanceId": "{{instanceId}}"}""");
        Assert.Equal("OK", await ReceiveAsync(instance));
        return instance;
    }

    public static Task SendMessageAsync(WebSocket instance, string instanceId, string json) =>
        SendAsync(instance, $$"""{"MessageType": "SendMessage", "InstanceId": "{{instanceId}}", "Data": "{{Convert.ToBase64String(Encoding.UTF8.GetBytes(json))}}"}""");

    public static Task SendAsync(WebSocket socket, string text) =>
        socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);

    /// <summary>
    /// The next text message, or null when none comes within the time
    /// </summary>
    public static async Task<string?> ReceiveAsync(WebSocket socket, int timeoutMs = 5000)
    {
        var buffer = new byte[8192];
        var receive = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
        if (await Task.WhenAny(receive, Task.Delay(timeoutMs)) != receive)
        {
            return null;
        }

        var result = await receive;
        return result.MessageType == WebSocketMessageType.Close ? null : Encoding.UTF8.GetString(buffer, 0, result.Count);
    }

    public async ValueTask DisposeAsync()
    {
        _clients.ForEach(x => x.Abort());
        await _host.StopAsync();
        _host.Dispose();
        Directory.Delete(_contentRoot, true);
    }
}
