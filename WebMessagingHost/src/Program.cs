using WebMessagingHost;

// appsettings.json beside the program gives the address to listen on ("WebSocketServer": Host, Port)
var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory
});
builder.Services.AddWebMessagingHost();
builder.Build().Run();
