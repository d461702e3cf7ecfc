using System.Buffers;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

/// <summary>
/// Обрабатывает входящие данные и отправляет ответы клиенту
/// </summary>
public abstract class ClientMessageReceiver : IClientMessageReceiver
{
	private readonly Lazy<ILogger> _loggerLazy = new(LogManager.GetCurrentClassLogger);
	protected ILogger Logger => _loggerLazy.Value;

	/// <inheritdoc />
	public abstract Task ListenAsync(Stream clientStream);

	/// <summary>
	/// Считывает данные с канала, ОС и т.д.
	/// </summary>
	protected JObject ReadData()
	{
		Logger.Debug("Waiting for Data");
		var stdin = Console.OpenStandardInput();
		// Framing from the browser is a 4-byte length in machine byte order, followed by that many
		// UTF-8 bytes of JSON.
		Span<byte> bytes = stackalloc byte[4];

		ReadStream(stdin, bytes);

		var length = BitConverter.ToInt32(bytes);

		Logger.Debug($"Incoming {length} B of data.");

		// Rent may return a larger array, so only the first length bytes are filled and decoded.
		var buffer = ArrayPool<byte>.Shared.Rent(length);

		var inputString = String.Empty;
		try
		{
			var payload = buffer.AsSpan(0, length);
			ReadStream(stdin, payload);
			inputString = _encoding.GetString(payload);
		}
		finally
		{
			ArrayPool<byte>.Shared.Return(buffer);
		}

		return JsonConvert.DeserializeObject<JObject>(inputString)!;
	}

	/// <summary>
	/// Отправляет данные в канал
	/// </summary>
	protected async Task SendData(JObject? data)
	{
		var messageArray = _encoding.GetBytes(data!.ToString(Formatting.None));

		var stdout = Console.OpenStandardOutput();
		// The length goes out as a little-endian prefix. For example, 300 bytes is written as 2C
		// 01 00 00.
		stdout.WriteByte((byte)((messageArray.Length >> 0) & 0xFF));
		stdout.WriteByte((byte)((messageArray.Length >> 8) & 0xFF));
		stdout.WriteByte((byte)((messageArray.Length >> 16) & 0xFF));
		stdout.WriteByte((byte)((messageArray.Length >> 24) & 0xFF));

		await stdout.WriteAsync(messageArray);
		await stdout.FlushAsync();
	}

	/// <summary>
	/// Read may return fewer bytes than requested, so it is repeated until the buffer is full, or
	/// until the end of the stream (the browser closed it): then a message's length reads as 0 and
	/// ReadData gives null.
	/// </summary>
	internal static void ReadStream(Stream stream, Span<byte> buffer)
	{
		var read = 0;
		while (read < buffer.Length)
		{
			var count = stream.Read(buffer[read..]);
			if (count == 0)
				break;
			read += count;
		}
	}

	private readonly Encoding _encoding = Encoding.UTF8;
}
