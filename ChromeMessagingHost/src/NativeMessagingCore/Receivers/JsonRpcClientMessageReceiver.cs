/*
 * Serves pipe clients over JSON-RPC. It relays each called function's JSON to the browser over
 * standard output and returns the browser's reply read from standard input, answering ping itself.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ChromeMessagingHost.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StreamJsonRpc;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

public class JsonRpcClientMessageReceiver : ClientMessageReceiver
{
	/// <summary>
	/// The RPC layer runs calls at once; one at a time writes its message and reads its reply.
	/// </summary>
	private readonly SemaphoreSlim _browserLock = new(1, 1);

	public override async Task ListenAsync(Stream clientStream)
	{
		// Exposes this object's public methods, ExecuteFunctionAsync among them, as RPC targets on
		// the stream. Completion finishes when the connection ends.
		using var jsonRpc = JsonRpc.Attach(clientStream, this);
		await jsonRpc.Completion;
	}

	public async Task<string> ExecuteFunctionAsync(string functionJson, CancellationToken cancellationToken)
	{
		var message = JObject.Parse(functionJson);
		var function = message["function"]?.ToString();

		// Ping is answered without involving the browser.
		if (function == "ping")
			return Utils.GetMessageFormat("pong");

		JObject chromeMessage;
		await _browserLock.WaitAsync(cancellationToken);
		try
		{
			await SendData(message);

			chromeMessage = ReadData();
		}
		finally
		{
			_browserLock.Release();
		}
		// A null reply means the browser closed its end, so the process exits.
		if (chromeMessage == null)
		{
			Logger.Debug("ChromeMessage is null");

			try
			{
				return Utils.GetMessageFormat(Resources.Message_PortDisconnected);
			}
			finally
			{
				Logger.Debug("Host on exit");
				Environment.Exit(0);
			}
		}

		Logger.Debug("ChromeMessage is written");
		Logger.Trace($"ChromeMessage is: {chromeMessage}");

		return chromeMessage.ToString(Formatting.None);
	}
}
