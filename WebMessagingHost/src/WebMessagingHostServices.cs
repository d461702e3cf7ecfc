using WebMessagingHost.Route;
using WebMessagingHost.Services;

namespace WebMessagingHost;

public static class WebMessagingHostServices
{
    /// <summary>
    /// The relay: Router, ConnectionManager, the WebSocket server and WebHostService that joins them
    /// </summary>
    public static IServiceCollection AddWebMessagingHost(this IServiceCollection services)
    {
        services.AddSingleton<IRouter, Router>();
        services.AddSingleton<IConnectionManager, ConnectionManager>();
        services.AddSingleton<IWebSocketServer, WebSocketServer>();
        services.AddHostedService<WebHostService>();
        return services;
    }
}
