/*
 * Defines an exception type with the usual message, inner-exception and serialization
 * constructors, each passing its arguments straight to Exception.
 */
using System.Runtime.Serialization;

namespace ChromeMessagingHost.NativeMessagingCore;

[Serializable]
public class NotRegisteredWithChromeException : Exception
{
	public NotRegisteredWithChromeException()
	{
	}

	public NotRegisteredWithChromeException(string message) : base(message)
	{
	}

	public NotRegisteredWithChromeException(string message, Exception inner) : base(message, inner)
	{
	}

	protected NotRegisteredWithChromeException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	{
	}
}
