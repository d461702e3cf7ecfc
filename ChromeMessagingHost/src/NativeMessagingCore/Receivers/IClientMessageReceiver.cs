/*
 * Processes messages read from a connected client stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers
{
    public interface IClientMessageReceiver
    {
        Task ListenAsync(Stream clientStream);
    }
}
