namespace EVVIVIO.Recorder.Rpc;

public interface IRpcStreamFactory
{
    /// <summary>
    /// A new stream connected to the studio.
    /// </summary>
    Stream GetRpcStream();
}
