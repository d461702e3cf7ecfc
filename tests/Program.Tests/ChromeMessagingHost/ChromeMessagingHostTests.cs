/*
 * End-to-end tests of the messaging host executable. Each test copies the host's build output into
 * a temporary folder named after a browser and starts it with its own HOME and TMPDIR. It then
 * checks what the host writes to disk or relays: the register and unregister commands, logging
 * setup, length-prefixed stdin/stdout framing towards the browser, JSON-RPC calls over a named
 * pipe, and browser monitoring. Dispose kills every started process and deletes the folder.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Text.Json.Nodes;
using StreamJsonRpc;
using Xunit;

namespace Program.Tests.ChromeMessagingHost;

/// <summary>
/// Runs the built host executable, copied into a folder named after a browser. One class, so the
/// hosts, which all serve the same pipe name, never run at once.
/// </summary>
public sealed class ChromeMessagingHostTests : IDisposable
{
    private static readonly string RepoRoot = FindRepoRoot();
    private readonly string _root = Directory.CreateTempSubdirectory("cmh").FullName;
    private readonly List<Process> _started = new();

    /// <summary>
    /// Walks up from the test output until a folder holds Program.sln. The host output and the stub
    /// scripts are found from there.
    /// </summary>
    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Program.sln")))
            dir = dir.Parent!;
        return dir.FullName;
    }

    /// <summary>Copies the host's build output (same configuration as the tests) into ROOT/folder.</summary>
    private string CopyHost(string folder)
    {
        // The test binaries sit in bin/CONFIGURATION/net10.0, so the parent of the base folder is
        // the configuration name, such as Debug. The host is then taken from its own
        // bin/Debug/net10.0.
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var output = Path.Combine(RepoRoot, "ChromeMessagingHost", "bin", configuration, "net10.0");
        var target = Path.Combine(_root, folder);
        foreach (var file in Directory.GetFiles(output, "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(target, Path.GetRelativePath(output, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        // The executable is named without an extension; folder firefox gives
        // ROOT/firefox/ChromeMessagingHost.
        return Path.Combine(target, "ChromeMessagingHost");
    }

    private Process Start(string fileName, params string[] args)
    {
        var info = new ProcessStartInfo(fileName, args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        // A home and a temp folder of its own: the browser's manifest folders, and the pipe's socket.
        info.Environment["HOME"] = Directory.CreateDirectory(Path.Combine(_root, "home")).FullName;
        info.Environment["TMPDIR"] = Directory.CreateDirectory(Path.Combine(_root, "tmp")).FullName;
        // Every process is recorded so Dispose can end it even when an assertion fails first.
        var process = Process.Start(info)!;
        _started.Add(process);
        return process;
    }

    private (int ExitCode, string Error) Run(string exe, params string[] args)
    {
        var process = Start(exe, args);
        // Standard error is read to the end before waiting, so a host writing a lot to it cannot
        // block on a full pipe. The 30-second wait then fails the test if the host hangs.
        var error = process.StandardError.ReadToEnd();
        Assert.True(process.WaitForExit(30_000));
        return (process.ExitCode, error);
    }

    public void Dispose()
    {
        foreach (var process in _started)
        {
            // Kills the whole process tree. A process that has already exited throws
            // InvalidOperationException, which is ignored.
            try { process.Kill(true); } catch (InvalidOperationException) { }
            process.Dispose();
        }
        Directory.Delete(_root, true);
    }

    [Theory]
    [InlineData("chrome", "com.evvivio.chromemessaginghost", ".config/chromium/NativeMessagingHosts", "allowed_origins", "chrome-extension://abc/", "allowed_extensions")]
    [InlineData("firefox", "com.evvivio.firefoxmessaginghost", ".mozilla/native-messaging-hosts", "allowed_extensions", "abc", "allowed_origins")]
    [InlineData("yandex", "com.evvivio.yandexmessaginghost", ".config/yandex-browser/NativeMessagingHosts", "allowed_origins", "chrome-extension://abc/", "allowed_extensions")]
    public void Register_WritesTheBrowsersManifestBesideTheHostAndLinksIt(
        string browser, string hostName, string linkFolder, string allowedName, string allowed, string absentName)
    {
        // The folder name chooses the browser. The accepted key differs per browser: an origin URL
        // for one kind, a bare id for the other.
        var exe = CopyHost(browser);

        Assert.Equal(0, Run(exe, "--register", "abc").ExitCode);

        var manifestPath = Path.Combine(Path.GetDirectoryName(exe)!, hostName + ".json");
        var manifest = JsonNode.Parse(File.ReadAllText(manifestPath))!.AsObject();
        Assert.Equal(hostName, (string?)manifest["name"]);
        Assert.Equal(exe, (string?)manifest["path"]);
        Assert.Equal("stdio", (string?)manifest["type"]);
        // Exactly one allowed entry must be built from the id abc, and the other kind's key must
        // be absent.
        Assert.Equal(allowed, (string?)manifest[allowedName]![0]);
        Assert.Single(manifest[allowedName]!.AsArray());
        Assert.False(manifest.ContainsKey(absentName));
        // The link lives under the test's HOME, in the folder the browser reads, and must point to
        // the manifest beside the host.
        var link = new FileInfo(Path.Combine(_root, "home", linkFolder, hostName + ".json"));
        Assert.Equal(manifestPath, link.LinkTarget);
    }

    [Fact]
    public void Unregister_RemovesTheLink()
    {
        var exe = CopyHost("chrome");
        // Registering first creates the link whose removal is checked next.
        Run(exe, "--register", "abc");
        var link = Path.Combine(_root, "home", ".config/chromium/NativeMessagingHosts/com.evvivio.chromemessaginghost.json");
        Assert.True(File.Exists(link));

        Assert.Equal(0, Run(exe, "--unregister").ExitCode);

        Assert.False(File.Exists(link));
    }

    [Fact]
    public void Register_InAFolderOfAnotherName_EndsWithTheUnknownBrowserError()
    {
        // A folder name that matches no browser must fail with the host's unknown-browser message
        // and leave no host manifest behind.
        var exe = CopyHost("other");

        var (exitCode, error) = Run(exe, "--register", "abc");

        Assert.NotEqual(0, exitCode);
        Assert.Contains("Метод регистрации манифеста для браузера: Unknown не определен", error);
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(exe)!, "*.json").Where(f => f.Contains("com.evvivio")));
    }

    [Fact]
    public void FirstStart_WritesNLogConfigAndLogsToTheFileItNames()
    {
        var exe = CopyHost("chrome");
        var folder = Path.GetDirectoryName(exe)!;
        Assert.False(File.Exists(Path.Combine(folder, "NLog.config")));

        // Any command starts the host, so unregister is enough to make it write its logging
        // config.
        Run(exe, "--unregister");

        Assert.Contains("${processdir}/Log ${date:format=dd.MM.yyyy}.txt", File.ReadAllText(Path.Combine(folder, "NLog.config")));
        // The log name follows the config's pattern, dated today in dd.MM.yyyy form.
        var log = Path.Combine(folder, $"Log {DateTime.Now:dd.MM.yyyy}.txt");
        Assert.Contains("ChromeMessagingHost.Program Stopped", File.ReadAllText(log));
    }

    private static async Task<byte[]> ReadFrameAsync(Stream stream)
    {
        var header = new byte[4];
        await stream.ReadExactlyAsync(header);
        // The 4-byte header is the body length in the machine's byte order. A 5-byte body gives
        // header 05 00 00 00 on a little-endian machine and a 9-byte result; the header is
        // returned too, so tests can check it.
        var body = new byte[BitConverter.ToInt32(header)];
        await stream.ReadExactlyAsync(body);
        return [.. header, .. body];
    }

    private static async Task WriteFrameAsync(Stream stream, string json)
    {
        var body = Encoding.UTF8.GetBytes(json);
        // Same framing as ReadFrameAsync. The flush makes the frame reach the host at once.
        await stream.WriteAsync(BitConverter.GetBytes(body.Length));
        await stream.WriteAsync(body);
        await stream.FlushAsync();
    }

    /// <summary>Starts the Chrome host as the browser does and attaches the robot's JSON-RPC to its pipe.</summary>
    private async Task<(Process Host, JsonRpc Rpc)> StartRelayAsync()
    {
        var host = Start(CopyHost("chrome"));
        // The pipe name ends with the user name, with backslash, dash and dot turned into
        // underscores, so a.b-c gives a_b_c.
        var user = Environment.UserName.Replace(@"\", "_").Replace("-", "_").Replace(".", "_");
        // On Linux a pipe is the socket TEMP/CoreFxPipe_NAME, and a rooted name is taken as that path.
        var socket = Path.Combine(_root, "tmp", $"CoreFxPipe_chromeMessagingPipe_{user}");
        // The 30-second connect wait also covers the host's start-up.
        var pipe = new NamedPipeClientStream(".", socket, PipeDirection.InOut,
            PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
        await pipe.ConnectAsync(30_000);
        return (host, JsonRpc.Attach(pipe));
    }

    /// <summary>
    /// Plays the browser that started the host (its stdin/stdout) and the robot on its pipe: pings,
    /// sends request over JSON-RPC, answers the framed message the host writes with reply, and
    /// returns the ping's result, the raw frame and the robot's result.
    /// </summary>
    private async Task<(string Pong, byte[] Frame, string Result)> RelayAsync(string request, string reply)
    {
        var (host, rpc) = await StartRelayAsync();
        using var _ = rpc;

        // Awaited before the request is sent, so the next frame read from stdout can only belong
        // to the request.
        var pong = await rpc.InvokeAsync<string>("ExecuteFunctionAsync", "{\"function\":\"ping\"}");
        // Not awaited: the call completes only after the browser side writes its reply below.
        var call = rpc.InvokeAsync<string>("ExecuteFunctionAsync", request);
        var frame = await ReadFrameAsync(host.StandardOutput.BaseStream).WaitAsync(TimeSpan.FromSeconds(30));
        // The reply is written only after the request's frame has been read, as a browser would
        // do.
        await WriteFrameAsync(host.StandardInput.BaseStream, reply);
        return (pong, frame, await call.WaitAsync(TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public async Task Relay_PassesTheClientsMessageToTheBrowserAndItsReplyBack_AndAnswersPingItself()
    {
        var (pong, frame, result) = await RelayAsync("{\"function\":\"getTitle\",\"tab\":1}", "{\"title\":\"Start page\"}");

        // The first frame on stdout is the relayed message: ping never reached the browser.
        Assert.Equal("{message: 'pong'}", pong);
        // AsSpan(4) skips the length header; the body must be the request text unchanged.
        Assert.Equal("{\"function\":\"getTitle\",\"tab\":1}", Encoding.UTF8.GetString(frame.AsSpan(4)));
        Assert.Equal("{\"title\":\"Start page\"}", result);
    }

    [Fact]
    public async Task Relay_FramesLongMessagesWithAFourByteLittleEndianLength()
    {
        var text = new string('ж', 100_000);
        var request = $"{{\"function\":\"f\",\"data\":\"{text}\"}}";
        var (_, frame, result) = await RelayAsync(request, $"{{\"data\":\"{text}{text}\"}}");

        var length = Encoding.UTF8.GetByteCount(request);
        // ж is two UTF-8 bytes, so the request is 200,000 + 26 = 200,026 bytes, 0x00030D5A,
        // expected as 5A 0D 03 00. The reply, over 400,000 bytes, checks the return direction.
        Assert.Equal(new[] { (byte)length, (byte)(length >> 8), (byte)(length >> 16), (byte)(length >> 24) }, frame[..4]);
        Assert.Equal(length + 4, frame.Length);
        Assert.Equal($"{{\"data\":\"{text}{text}\"}}", result);
    }

    [Fact]
    public async Task Relay_TakesCallsMadeAtOnceOneAfterTheOther()
    {
        var (host, rpc) = await StartRelayAsync();
        using var _ = rpc;
        var calls = new[] { "a", "b" }.Select(f => rpc.InvokeAsync<string>("ExecuteFunctionAsync", $"{{\"function\":\"{f}\"}}")).ToList();
        // Replies with the function name read from the frame's body, so each reply can be matched
        // to its call.
        Task Answer(byte[] frame) =>
            WriteFrameAsync(host.StandardInput.BaseStream, $"{{\"reply\":\"{JsonNode.Parse(frame.AsSpan(4))!["function"]}\"}}");

        var first = await ReadFrameAsync(host.StandardOutput.BaseStream).WaitAsync(TimeSpan.FromSeconds(30));
        // Started but not awaited; it must still be pending one second later.
        var second = ReadFrameAsync(host.StandardOutput.BaseStream);
        // The other call's message waits until the first one's reply is read.
        Assert.NotSame(second, await Task.WhenAny(second, Task.Delay(1000)));
        await Answer(first);
        await Answer(await second.WaitAsync(TimeSpan.FromSeconds(30)));

        // Results come back in call order, each with its own reply.
        Assert.Equal(["{\"reply\":\"a\"}", "{\"reply\":\"b\"}"], await Task.WhenAll(calls).WaitAsync(TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public async Task Relay_EndsTheHostWhenTheBrowserClosesItsInputWhileACallWaits()
    {
        var (host, rpc) = await StartRelayAsync();
        using var _ = rpc;
        var call = rpc.InvokeAsync<string>("ExecuteFunctionAsync", "{\"function\":\"getTitle\"}");
        // Once the frame has been read, the host is waiting for the browser's reply.
        await ReadFrameAsync(host.StandardOutput.BaseStream).WaitAsync(TimeSpan.FromSeconds(30));

        // Closing stdin stands for the browser going away. The host must exit with code 0 within
        // 10 seconds even though a call is still open.
        host.StandardInput.Close();

        Assert.True(host.WaitForExit(10_000));
        Assert.Equal(0, host.ExitCode);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void BrowserMonitor_EndsTheHostWhenTheBrowserEnds_UnlessTurnedOff(bool turnOff, bool expectEnded)
    {
        var exe = CopyHost("chrome");
        // A settings file beside the host turns monitoring off for the second case.
        if (turnOff)
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(exe)!, "appsettings.json"), "{\"TurnOffBrowserMonitoring\": true}");
        var browser = Start("python3", Path.Combine(RepoRoot, "stubs", "BrowserStandIn", "browser.py"), exe);
        var hostId = int.Parse(browser.StandardError.ReadLine()!.Split(' ')[2]);
        var host = Process.GetProcessById(hostId);
        // Recorded so Dispose kills the host in the case where it outlives the browser.
        _started.Add(host);
        // The host must still be running three seconds later while the browser lives.
        Thread.Sleep(3000);
        Assert.False(host.HasExited);

        // Only the script is killed, not its tree. With monitoring on, the host must exit within 5
        // seconds; with monitoring off, it must still be running.
        browser.Kill();

        Assert.Equal(expectEnded, host.WaitForExit(5000));
    }
}
