/*
 * Serves a pipe client line by line: each line is a JSON call, relayed to the browser over
 * standard output. The browser's reply from standard input is written back as one line, and ping
 * is answered locally.
 */
using System.IO;
using ChromeMessagingHost.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

internal sealed class StringClientMessageReceiver : ClientMessageReceiver
{
	public override async Task ListenAsync(Stream clientStream)
	{
		// Both reader and writer leave the stream open, because Host disposes the pipe itself.
		using var sr = new StreamReader(clientStream, leaveOpen: true);
		await using var sw = new StreamWriter(clientStream, leaveOpen: true) { AutoFlush = true };

		while (true)
		{
			var jsonOrNull = await sr.ReadLineAsync();
			// ReadLineAsync gives null at end of stream, so a closed client and a blank line both
			// end the session.
			if (String.IsNullOrWhiteSpace(jsonOrNull))
			{
				Logger.Debug("Empty line from client");
				break;
			}

			try
			{
				var message = JObject.Parse(jsonOrNull);
				var function = message["function"]?.ToString();

				Logger.Debug($"Function call: {function}");

				if (function == "ping")
				{
					await sw.WriteLineAsync(Utils.GetMessageFormat("pong"));
					continue;
				}

				await SendData(message);

				var chromeMessage = ReadData();
				if (chromeMessage == null)
				{
					Logger.Debug("ChromeMessage is null");
					await sw.WriteLineAsync(Utils.GetMessageFormat(Resources.Message_PortDisconnected));

					Logger.Debug("Host on exit");
					Environment.Exit(0);
					continue;
				}

				await sw.WriteLineAsync(chromeMessage.ToString(Formatting.None));

				Logger.Debug("ChromeMessage is writed");
				Logger.Trace($"ChromeMessage is: {chromeMessage}");
			}
			catch (Exception e)
			{
				await sw.WriteLineAsync(Utils.GetMessageFormat(Resources.Message_MessageParsingError));
				Logger.Error(e);
			}
		}
	}
}
