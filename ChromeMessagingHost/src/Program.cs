/*
 * Entry point: picks the browser from the name of the application's own folder, then either
 * registers or unregisters the manifest, or starts the host listener. The listener uses a
 * line-based receiver on Windows and JSON-RPC elsewhere.
 */
using ChromeMessagingHost.CreateNlogConfig;
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.HostImpl;
using ChromeMessagingHost.Manifests.Registration;
using ChromeMessagingHost.Manifests.Serialization;
using ChromeMessagingHost.NativeMessagingCore;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using NLog.Config;
using ObsaNex.Helpers;
using System.Runtime.InteropServices;
using ObsaNex.Helpers.Processes;

namespace ChromeMessagingHost;

internal class Program
{
	private static readonly Lazy<ILogger> _loggerLazy = new(CreateLogger);

	private static ILogger Logger => _loggerLazy.Value;

	/// <summary>
	/// The folder name is compared in lowercase, so a base directory ending in Chrome gives
	/// Browser.Chrome. Any other name gives Unknown, which BuildHost rejects.
	/// </summary>
	private static readonly Lazy<Browser> _currentBrowserLazy = new(() =>
	{
		var directoryInfo = new DirectoryInfo(AppContext.BaseDirectory);
		var currentDirectory = directoryInfo.Name.ToLowerInvariant();
		return currentDirectory switch
		{
			"firefox" => Browser.Firefox,
			"chrome"  => Browser.Chrome,
			"yandex"  => Browser.Yandex,
			_         => Browser.Unknown,
		};
	});

	private static Browser CurrentBrowser => _currentBrowserLazy.Value;

	private static async Task Main(string[] args)
	{
		AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

		// The argument list is only joined when trace logging is on.
		if (Logger.IsTraceEnabled)
			Logger.Trace("Command line arguments: {Args}", string.Join(' ', args.Select(arg => $"\"{arg}\"")));
		
		IProcessFunctions processFunctions;
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			processFunctions = new WindowsProcessFunctions();
		else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			processFunctions = new LinuxProcessFunctions();
		else
			throw new PlatformNotSupportedException();
		try
		{
			// Any of these flags anywhere in the arguments selects registration. The argument after
			// the flag is passed on with the executable path.
			var registerIndex = Array.FindIndex(args, x => x is "--register" or "--ffregister" or "--ghregister" or "--yaregister");
			// Registration is checked first, so it wins if both a register and an unregister flag
			// are given.
			if (registerIndex >= 0)
			{
				Logger.Trace("Proceed to register manifest");
				GetManifestRegistrator()
					.Register(Utils.AssemblyExecuteablePath(), args[registerIndex + 1]);
				return;
			}
			else if (Array.Exists(args, x => x is "--unregister" or "--ffunregister" or "--ghunregister" or "--yaunregister"))
			{
				Logger.Trace("Proceed to unregister manifest");
				GetManifestRegistrator()
					.Unregister();
				return;
			}
			
			Logger.Trace("Proceed to start host listener");
			var messageReceiver = GetClientMessageReceiver();
			var host = Host.BuildHost(messageReceiver, processFunctions, CurrentBrowser);
			await host.Listen();
		}
		catch (Exception exception)
		{
			// The exception is logged as fatal, then rethrown so the process still ends with the
			// failure.
			Logger.Fatal(exception);
			throw;
		}
	}

	/// <summary>
	/// Also runs when a receiver or the browser watch calls Environment.Exit.
	/// </summary>
	private static void CurrentDomain_ProcessExit(object? sender, EventArgs e)
	{
		Logger.Info("Stopped");
	}

	private static IManifestRegistrator GetManifestRegistrator()
	{
		var serializerFactory = new ManifestSerializerFactory();
		var registratorFactory = new ManifestRegistratorFactory(serializerFactory, CurrentBrowser);
		return registratorFactory.GetRegistrator();
	}

	private static IClientMessageReceiver GetClientMessageReceiver()
		=> OperatingSystem.IsWindows()
			? new StringClientMessageReceiver()
			: new JsonRpcClientMessageReceiver();

	/// <summary>
	/// Writes a default NLog.config next to the program if none exists, so the following load
	/// always finds a file.
	/// </summary>
	private static NLog.Logger CreateLogger()
	{
		var nlogConfigPath = Path.Combine(AppContext.BaseDirectory, "NLog.config");
		if (!File.Exists(nlogConfigPath))
			CreateNLogFile.CreateFile(nlogConfigPath);

		var builder = LogManager.Setup().LoadConfigurationFromFile(nlogConfigPath, false);
		return builder.GetCurrentClassLogger();
	}
}
