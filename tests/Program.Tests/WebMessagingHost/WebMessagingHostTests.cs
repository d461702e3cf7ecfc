/*
 * End-to-end tests that start the relay and talk to it over real WebSockets, from two sides:
 * instances, which are created and addressed by id through SendMessageAsync, and extensions, which
 * connect and send raw text. StartAsync, ConnectAsync, SendAsync, ReceiveAsync and
 * SendMessageAsync come from RelayService through using static. The tests cover binding an
 * extension socket to an instance, relaying messages both ways, fan-out to free sockets when
 * nothing is bound, event capture, and the disconnect notice. Each test gets its own service,
 * which is disposed at the end.
 */
using System.Net.WebSockets;
using Xunit;
using static Program.Tests.WebMessagingHost.RelayService;

namespace Program.Tests.WebMessagingHost;

/// <summary>
/// The jobs of the relay, through the started service
/// </summary>
public class WebMessagingHostTests
{
    /// <summary>
    /// The instance receives Disconnect when its bound socket closes. Complete acknowledges
    /// eventCatchStart and eventCatchStop.
    /// </summary>
    private const string Disconnect = """{"message":"disconnect"}""";
    private const string Complete = """{"message":"complete"}""";

    [Fact]
    public async Task ListensOnTheConfiguredAddressAndStops()
    {
        await using var service = await StartAsync();
        var extension = await service.ConnectAsync();
        Assert.Equal(WebSocketState.Open, extension.State);

        await service.StopAsync();

        // attempts: 1 makes the connect fail at once instead of retrying, so the exception shows
        // that nothing listens after the stop.
        await Assert.ThrowsAsync<WebSocketException>(() => service.ConnectAsync(attempts: 1));
    }

    [Fact]
    public async Task AnAddressInUseStopsTheStart()
    {
        using var busy = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);

        // The start is expected to fail with HttpListenerException when handed the occupied
        // listener.
        await Assert.ThrowsAsync<System.Net.HttpListenerException>(() => StartAsync(busy));
        busy.Stop();
    }

    [Fact]
    public async Task CreateInstanceIsAnsweredOk()
    {
        await using var service = await StartAsync();

        await service.CreateInstanceAsync("robot-1");
    }

    [Theory]
    [InlineData("#BindSocket#robot-1")]
    [InlineData("""#WaitStartBrowser#[["robot-1","7"]]""")]
    public async Task BoundSocketIsRoutedToItsInstance(string bindMessage)
    {
        await using var service = await StartAsync();
        var instance = await service.CreateInstanceAsync("robot-1");
        // A second instance makes routing to robot-1 a real choice rather than the only option.
        await service.CreateInstanceAsync("robot-2");
        var extension = await service.ConnectAsync();

        await SendAsync(extension, bindMessage);
        await SendAsync(extension, """{"message":"page loaded"}""");

        Assert.Equal("""{"message":"page loaded"}""", await ReceiveAsync(instance));
    }

    [Fact]
    public async Task InstanceMessageReachesItsBoundSocketAndTheReplyComesBack()
    {
        await using var service = await StartAsync();
        var instance = await service.CreateInstanceAsync("robot-1");
        var extension = await BindAsync(service, instance, "robot-1");

        // The payload reaches the extension unchanged.
        await SendMessageAsync(instance, "robot-1", """{"function":"getText","tabId":7}""");
        Assert.Equal("""{"function":"getText","tabId":7}""", await ReceiveAsync(extension));
        await SendAsync(extension, """{"message":"text"}""");

        Assert.Equal("""{"message":"text"}""", await ReceiveAsync(instance));
    }

    [Fact]
    public async Task WithoutBoundSocketTheFreeSocketsAnswerAndAttachUrlBinds()
    {
        await using var service = await StartAsync();
        var first = await service.ConnectAsync();
        var second = await service.ConnectAsync();
        var instance = await service.CreateInstanceAsync("robot-1");

        // With no bound socket, both free sockets get the message, and a reply from either one
        // goes back to the instance.
        await SendMessageAsync(instance, "robot-1", """{"function":"getTitle"}""");
        Assert.Equal("""{"function":"getTitle"}""", await ReceiveAsync(first));
        Assert.Equal("""{"function":"getTitle"}""", await ReceiveAsync(second));
        await SendAsync(second, """{"message":"title"}""");
        Assert.Equal("""{"message":"title"}""", await ReceiveAsync(instance));

        await SendMessageAsync(instance, "robot-1", """{"function":"attachUrl","url":"https://a.test"}""");
        Assert.NotNull(await ReceiveAsync(first));
        Assert.NotNull(await ReceiveAsync(second));
        // The error reply is sent first. The next message the instance receives must be the
        // success reply, which shows the error was not passed on.
        await SendAsync(second, """{"exception":"no such tab"}""");
        await SendAsync(first, """{"function":"attachUrl","message":"attached"}""");
        Assert.Equal("""{"function":"attachUrl","message":"attached"}""", await ReceiveAsync(instance));

        // The successful attachUrl bound the first socket. The second socket now gets nothing
        // within 300 ms, so ReceiveAsync returns null.
        await SendMessageAsync(instance, "robot-1", """{"function":"getText"}""");
        Assert.Equal("""{"function":"getText"}""", await ReceiveAsync(first));
        Assert.Null(await ReceiveAsync(second, 300));
    }

    [Fact]
    public async Task EventCatchReturnsTheClickUntilStopped()
    {
        await using var service = await StartAsync();
        var instance = await service.CreateInstanceAsync("robot-1");
        // The extension is not bound, so the click arrives on a free socket.
        var extension = await service.ConnectAsync();
        const string click = """{"message":{"eventType":"ClickElement","selector":"#buy"}}""";

        await SendMessageAsync(instance, "robot-1", """{"function":"eventCatchStart"}""");
        Assert.Equal(Complete, await ReceiveAsync(instance));
        await SendAsync(extension, click);
        // The pause gives the relay time to store the click before the check asks for it.
        await Task.Delay(200);
        await SendMessageAsync(instance, "robot-1", """{"function":"eventCatchCheck"}""");
        Assert.Equal(click, await ReceiveAsync(instance));

        await SendMessageAsync(instance, "robot-1", """{"function":"eventCatchStop"}""");
        Assert.Equal(Complete, await ReceiveAsync(instance));
        // After the stop, the check reports that no event fired.
        await SendMessageAsync(instance, "robot-1", """{"function":"eventCatchCheck"}""");
        Assert.Equal("""{"message":"event not fired"}""", await ReceiveAsync(instance));
    }

    [Fact]
    public async Task InstanceIsToldWhenItsBoundSocketCloses()
    {
        await using var service = await StartAsync();
        var instance = await service.CreateInstanceAsync("robot-1");
        var extension = await BindAsync(service, instance, "robot-1");

        // Closing from the extension side is what triggers the Disconnect message to the instance.
        await extension.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);

        Assert.Equal(Disconnect, await ReceiveAsync(instance));
    }

    /// <summary>
    /// An extension bound to the instance; its first message, seen by the instance, shows the bind is done
    /// </summary>
    private static async Task<ClientWebSocket> BindAsync(RelayService service, WebSocket instance, string instanceId)
    {
        var extension = await service.ConnectAsync();
        await SendAsync(extension, "#BindSocket#" + instanceId);
        // If this message does not reach the instance, the bind has not taken effect, and the
        // assert fails the test.
        await SendAsync(extension, """{"message":"ready"}""");
        Assert.Equal("""{"message":"ready"}""", await ReceiveAsync(instance));
        return extension;
    }
}
