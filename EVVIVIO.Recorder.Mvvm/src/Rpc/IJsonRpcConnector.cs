namespace EVVIVIO.Recorder.Rpc;

public interface IJsonRpcConnector
{
    /// <summary>
    /// A JSON-RPC proxy of the remote side over the stream.
    /// </summary>
    T Attach<T>(Stream stream) where T : class;
}
