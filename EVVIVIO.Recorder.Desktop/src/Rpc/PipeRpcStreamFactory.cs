/*
 * Opens the client end of the studio's named pipe on the local machine, in both directions and
 * with asynchronous I/O.
 */
using System.IO.Pipes;
using EVVIVIO.Recorder.Rpc;

namespace EVVIVIO.Recorder.Desktop.Rpc;

/// <summary>
/// Connects to the studio's named pipe.
/// </summary>
public sealed class PipeRpcStreamFactory(string pipeName) : IRpcStreamFactory
{
    /// <summary>
    /// Milliseconds that Connect waits; on a timeout or any other failure the pipe is disposed and
    /// the exception rethrown.
    /// </summary>
    private const int ConnectTimeout = 5000;

    public Stream GetRpcStream()
    {
        var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
            pipe.Connect(ConnectTimeout);
            return pipe;
        }
        catch
        {
            pipe.Dispose();
            throw;
        }
    }
}
