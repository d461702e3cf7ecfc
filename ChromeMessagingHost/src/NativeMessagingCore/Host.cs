/*
 * Runs a native messaging host as a named-pipe server loop. Each local client connection is handed
 * to an IClientMessageReceiver, while a background task polls whether the browser is still running
 * and ends the process once it is not. Each browser subclass supplies the base pipe name and the
 * running check, and BuildHost picks the subclass.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.Principal;
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.HostImpl;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using ObsaNex.Helpers;
using Evvivio.Common.FeatureFlags;

namespace ChromeMessagingHost.NativeMessagingCore;

public abstract class Host
{
	/// <summary>
	/// On Windows this is the Windows identity name, elsewhere the plain user name. It is used only
	/// in log messages.
	/// </summary>
	internal readonly string CurrentUserName;
	public Host(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions)
	{
		ArgumentNullException.ThrowIfNull(messageReceiver, nameof(messageReceiver));
		ArgumentNullException.ThrowIfNull(processFunctions, nameof(processFunctions));

		_messageReceiver = messageReceiver;
		ProcessFunctions = processFunctions;
		// The logger is created on first use rather than here, so a subclass override of
		// CreateLogger is not called from the base constructor.
		_logger = new Lazy<ILogger>(CreateLogger);

		if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) 
			CurrentUserName = WindowsIdentity.GetCurrent().Name;
		else 
			CurrentUserName = Environment.UserName;
	}
		
	public async Task Listen()
	{
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
		{
			var parentProcess = ProcessFunctions.GetParent(Process.GetCurrentProcess());
			if (parentProcess == null)
				Logger.Debug("- no parent");
			else
				Logger.Debug(
					$"- parent is: {parentProcess.Id} Parent proc name: {parentProcess.ProcessName ?? "NULL"} Parent-parent proc name: {ProcessFunctions.GetParent(parentProcess)?.Id}");
		}

		// This is not awaited, so the watch runs beside the pipe loop and its completion exits the
		// process with code 0. When monitoring is switched off, the task never completes.
		WaitBrowserForClosingAsync().ContinueWith(_ => Environment.Exit(0));

		Logger.Info("Host activated.");
		Logger.Trace("Current user name: {CurrentUserName}", CurrentUserName);
		while (true)
		{
			try
			{
				var clientStream = CreatePipeConnection();        
				try
				{
					await clientStream.WaitForConnectionAsync();
					Logger.Debug("PipeServerName: {CurrentPipeName} Connection created", _currentPipeName);
					await _messageReceiver.ListenAsync(clientStream);
				}
				finally
				{
					await clientStream.DisposeAsync();
				}
			}
			catch (IOException e)
			{
				// A broken pipe when a client leaves is not logged; the loop just opens a new pipe
				// for the next client.
				if (e.Message != "Pipe is broken.")
					Logger.Error(e, "PipeServerName: {CurrentPipeName}   UserName: {CurrentUserName}", _currentPipeName, CurrentUserName);
			}
			catch (Exception e)
			{
				Logger.Error(e, "PipeServerName: {CurrentPipeName}   UserName: {CurrentUserName}", _currentPipeName, CurrentUserName);
				// Other failures, such as all pipe names being taken, are retried after a short
				// pause so the loop does not spin.
				await Task.Delay(500).ConfigureAwait(false);
			}
		}
	}

	protected static NLog.Logger StaticLogger { get; } = LogManager.GetCurrentClassLogger();
	private readonly IClientMessageReceiver _messageReceiver;
	private readonly Lazy<ILogger> _logger;
	
	private string _currentPipeName = String.Empty;
	internal abstract string BrowserProcessName { get; }
	internal abstract string DefaultPipeName { get; }

	/// <summary>
	/// Browser.Unknown or any unmapped value throws ArgumentOutOfRangeException.
	/// </summary>
	internal static Host BuildHost(
		IClientMessageReceiver messageReceiver,
		IProcessFunctions processFunctions, 
		Browser browser)
	{
		StaticLogger.Trace("Building host for {Browser}", browser);
		return browser switch
		{
			Browser.Firefox => new FirefoxMessagingHost(messageReceiver, processFunctions),
			Browser.Chrome  => new HostImpl.ChromeMessagingHost(messageReceiver, processFunctions),
            Browser.Yandex  => new YandexMessagingHost(messageReceiver, processFunctions),
			_               => throw new ArgumentOutOfRangeException(nameof(browser), browser, $"Невозможно определить браузер: {browser}")
		};
	}
		
	/// <summary>
	/// Tries the default name, then the default with _2 up to _10. Each name allows a single server
	/// instance, so if the default and _2 are held, the pipe is created as _3. The name is cleared
	/// first so logs never show a previous pipe, and if all ten fail the method throws.
	/// </summary>
	private NamedPipeServerStream CreatePipeConnection()
	{
		_currentPipeName = String.Empty;
		for (var i = 1; i <= 10; i++)
		{
			var pipeName = DefaultPipeName + (i > 1 ? $"_{i}" : "");
			try
			{
				var pipe = new NamedPipeServerStream(
					pipeName,
					PipeDirection.InOut,
					1,
					PipeTransmissionMode.Byte,
					PipeOptions.CurrentUserOnly);
				_currentPipeName = pipeName;
				return pipe;
			}
			catch (Exception ex)
			{
				Logger.Warn(ex);
			}
		}
                
		Logger.Fatal("FATAL All pipes are busy");
		throw new Exception("FATAL All pipes are busy");
	}

	protected abstract bool IsBrowserRunning();
    protected IProcessFunctions ProcessFunctions { get; }
    protected ILogger Logger => _logger.Value;
	protected virtual ILogger CreateLogger()
	{
		return LogManager.GetCurrentClassLogger();
	}
	
	protected Task WaitBrowserForClosingAsync()
	{
		if (RpaFeatureManager.IsEnabled(Features.TurnOffBrowserMonitoring))
		{
			Logger.Info("Feature {FeatureName} is enabled, not monitoring browser health.", Features.TurnOffBrowserMonitoring);
			return Task.Delay(Timeout.Infinite);
		}

		Logger.Info("Monitoring browser health.");

		return Task.Run(async () =>
		{
			var loopDelay = TimeSpan.FromSeconds(1);
			while (true)
			{
				var isOpen = false;
				// The delay starts before the check, so each round takes about one second
				// including the check itself.
				var delayTask = Task.Delay(loopDelay);
				try
				{
					// An exception leaves isOpen false, so a failed check ends the watch just as a
					// closed browser does.
					isOpen = IsBrowserRunning();
				}
				catch (Exception x)
				{
					Logger.Error(x, "PipeServerName: {CurrentPipeName}   UserName: {CurrentUserName}", _currentPipeName, CurrentUserName);
				}

				if (!isOpen)
					break;

				await delayTask;
			}

			Logger.Debug("PipeServerName: {CurrentPipeName}   UserName: {CurrentUserName} Host is closed", _currentPipeName, CurrentUserName);
			Logger.Info("Browser process exited.");
		});
	}
}
