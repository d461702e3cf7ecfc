// Stand-in for the studio side of the recorder's RPC: it serves the JSON-RPC pipe and prints each
// ScraperMessage that the recorder sends.
using System.IO.Pipes;
using StreamJsonRpc;
using VALVINOR.Engine.Recorder;

namespace EVVIVIO.Recorder.Rpc.StandIn;

public sealed class StudioScraperServer(TextWriter output)
{
    public const string DefaultPipeName = "EVVIVIO.Recorder.Scraper";

    /// <summary>
    /// Serves one connection after another until the token is cancelled.
    /// </summary>
    public async Task ServeAsync(string pipeName, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            var pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            await pipe.WaitForConnectionAsync(cancellationToken);
            var rpc = JsonRpc.Attach(pipe, this);
            _ = rpc.Completion.ContinueWith(_ => pipe.Dispose(), TaskScheduler.Default);
        }
    }

    public Task SendPickerElementAsync(ScraperMessage message, CancellationToken cancellationToken)
    {
        lock (output)
        {
            output.WriteLine($"ScraperMessage: mode {message.ElementPickerMode}, next page {message.XpathNewPage ?? "(none)"}, " +
                             $"first row as header {message.UseFirstRowAsHeader}, vertical scrolling {message.UseVerticalScrolling}, " +
                             $"horizontal scrolling {message.UseHorizontalScrolling}");
            output.WriteLine(message.XmlString);
            output.Flush();
        }

        return Task.CompletedTask;
    }
}
