/*
 * Yandex variant of the host. The liveness check requires a parent process; on Linux that parent
 * must also carry the Yandex browser's process name. In addition, the grandparent must exist and
 * not have exited. The pipe-name rule is the same as for the other browsers, with a Yandex prefix.
 */
using System;

using System.Diagnostics;

using ChromeMessagingHost.NativeMessagingCore;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.HostImpl;

internal class YandexMessagingHost : Host
{
    /// <summary>
    /// The parent process name the check expects on Linux.
    /// </summary>
    private const string ProcessNameYandexBrowser = "yandex_browser";

    internal override string BrowserProcessName => "browser.exe";

    internal override string DefaultPipeName =>
        $"yandexMessagingPipe_{CurrentUserName.Replace(@"\", "_").Replace("-", "_").Replace(".", "_")}";

    public YandexMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(
        messageReceiver, processFunctions)
    {
    }

    protected override bool IsBrowserRunning()
    {
        using Process currentProcess = Process.GetCurrentProcess();
        using Process? parentProcess = ProcessFunctions.GetParent(currentProcess);

        // On other systems any parent passes this step, and only its presence matters. Unlike the
        // Chrome check, the parent's HasExited is not tested.
        if (parentProcess == null || (OperatingSystem.IsLinux() && parentProcess.ProcessName != ProcessNameYandexBrowser))
        {
            return false;
        }

        using Process? grandParentProcess = ProcessFunctions.GetParent(parentProcess);
        // A missing or exited grandparent means the browser is treated as not running.
        if (grandParentProcess == null || grandParentProcess.HasExited)
        {
            return false;
        }

        return true;
    }

    protected override ILogger CreateLogger()
    {
        return LogManager.GetCurrentClassLogger();
    }
}
