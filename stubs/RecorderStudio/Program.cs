// Stand-in for the studio side of the recorder's RPC: `dotnet run --project stubs/RecorderStudio [pipe name]`.
using EVVIVIO.Recorder.Rpc.StandIn;

var pipeName = args.FirstOrDefault() ?? StudioScraperServer.DefaultPipeName;
Console.WriteLine($"Studio stand-in: serving the scraper's pipe {pipeName}");
await new StudioScraperServer(Console.Out).ServeAsync(pipeName, CancellationToken.None);
