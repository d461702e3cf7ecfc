/*
 * Exposes StreamJsonRpc's Attach through an interface, giving a typed proxy over a stream.
 */
using EVVIVIO.Recorder.Rpc;
using StreamJsonRpc;

namespace EVVIVIO.Recorder.Desktop.Rpc;

public sealed class JsonRpcConnector : IJsonRpcConnector
{
    public T Attach<T>(Stream stream) where T : class => JsonRpc.Attach<T>(stream);
}
