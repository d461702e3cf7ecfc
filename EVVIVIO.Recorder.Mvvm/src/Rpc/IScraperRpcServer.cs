using VALVINOR.Engine.Recorder;

namespace EVVIVIO.Recorder.Rpc;

/// <summary>
/// The studio's side of the scraper's RPC.
/// </summary>
public interface IScraperRpcServer : IDisposable
{
    Task SendPickerElementAsync(ScraperMessage message, CancellationToken cancellationToken);
}
