/*
 * Chrome variant of the host. It supplies Chrome's process name, a pipe name made per user, and a
 * liveness check based on the host's own process ancestry. The browser counts as running only
 * while both the parent and the grandparent process are still alive.
 */
using System.Diagnostics;
using ChromeMessagingHost.NativeMessagingCore;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.HostImpl;

internal class ChromeMessagingHost : Host
{
    internal override string BrowserProcessName => "chrome.exe";

    internal override string DefaultPipeName =>
        $"chromeMessagingPipe_{CurrentUserName.Replace(@"\", "_").Replace("-", "_").Replace(".", "_")}";

    public ChromeMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(
        messageReceiver, processFunctions)
    {
    }

    protected override bool IsBrowserRunning()
    {
        using Process currentProcess = Process.GetCurrentProcess();
        using Process? parentProcess = ProcessFunctions.GetParent(currentProcess);
        Logger.Trace("Parent^1 process: {ProcessName}, {ProcessId}", parentProcess?.ProcessName, parentProcess?.Id);
        using Process? grandParentProcess = parentProcess != null
            ? ProcessFunctions.GetParent(parentProcess)
            : null;
        Logger.Trace("Parent^2 process: {ProcessName}, {ProcessId}", grandParentProcess?.ProcessName,
            grandParentProcess?.Id);
        // A null ancestor makes "?.HasExited" null, and "null == false" is false, so a missing
        // parent or grandparent counts as not running.
        return parentProcess?.HasExited == false && grandParentProcess?.HasExited == false;
    }

    protected override ILogger CreateLogger()
    {
        return LogManager.GetCurrentClassLogger();
    }
}
