/*
 * Firefox variant of the host, with its own per-user pipe prefix and Firefox's process name. It
 * performs no process-ancestry check, so the browser is always treated as running.
 */
using ChromeMessagingHost.NativeMessagingCore;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.HostImpl;

internal class FirefoxMessagingHost : Host
{
    internal override string BrowserProcessName => "firefox.exe";

    internal override string DefaultPipeName =>
        $"firefoxMessagingPipe_{CurrentUserName.Replace(@"\", "_").Replace("-", "_").Replace(".", "_")}";

    public FirefoxMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(
        messageReceiver, processFunctions)
    {
    }

    /// <summary>
    /// The browser is reported as running unconditionally.
    /// </summary>
    protected override bool IsBrowserRunning()
        => true;

    protected override ILogger CreateLogger()
    {
        return LogManager.GetCurrentClassLogger();
    }
}
