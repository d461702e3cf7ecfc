/*
 * Relays messages between instance clients and browser extension sockets through one socket
 * server. An instance registers with CreateInstance and then sends base64 JSON payloads. Each
 * payload runs on a background task, one at a time under a semaphore, and goes to the instance's
 * open extension sockets, or is broadcast to free connections. Extension messages flow back: '#'
 * service messages bind sockets to instances, clicks are captured while watching, and data is
 * routed to the bound or waiting instances. A disconnect is reported to the socket's instance.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using ObsaNex.Helpers.Pipes.Messages.DataContract;
using WebMessagingHost.Route;
using Evvivio.Common.JsonServices;
namespace WebMessagingHost.Services;

/// <summary>
/// Background service that manages the WebHost service lifecycle
/// </summary>
public class WebHostService : IHostedService
{
    /// <summary>
    /// Service message prefixes. A socket message whose first character is '#' is tested against
    /// both.
    /// </summary>
    private const string WaitBrowserOperationKey = "#WaitStartBrowser#";
    private const string BindSocketOperationKey = "#BindSocket#";
    private const string DefaultDisconnectMessage = "{\"message\":\"disconnect\"}";
    private const string CompleteMessage = "{\"message\":\"complete\"}";
    private const string CheckMessage = "{\"message\":\"event not fired\"}";
    private const string UndefinedMessage = "undefined";
    private const int MessageDelayMs = 10;

    private readonly IWebSocketServer _webSocketServer;
    private readonly IRouter _router;
    private readonly IConnectionManager _connectionManager;
    private readonly ILogger<WebHostService> _logger;
    /// <summary>
    /// _clients maps an instance id to that instance's own socket, which SendMessageAsync writes
    /// to. _instances maps that socket's id back to the instance, so sends to extensions skip
    /// instance sockets.
    /// </summary>
    private readonly ConcurrentDictionary<string, WebSocket> _clients = new();
    private readonly ConcurrentDictionary<string, string> _instances = new();
    private readonly EventCatchWatcher _eventCatchWatcher = new();
    private readonly BroadcastManager _broadcastManager = new();
    /// <summary>
    /// Only one payload is processed at a time across all instances, and a waiter gives up after
    /// five seconds.
    /// </summary>
    private readonly SemaphoreSlim messageSemaphore = new(1, 1);

    /// <summary>
    /// Initializes a new instance of the Service class
    /// </summary>
    public WebHostService(IWebSocketServer webSocketServer, IRouter router, IConnectionManager connectionManager,
        ILogger<WebHostService> logger)
    {
        _webSocketServer = webSocketServer;
        _router = router;
        _connectionManager = connectionManager;
        _logger = logger;
    }

    /// <summary>
    /// Called when the service is starting
    /// </summary>
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("WebHost starting...");
        // The handlers return tasks that the event raise does not await, so the raiser continues
        // once a handler reaches its first await.
        _webSocketServer.OnMessageReceived += (s, e) => SocketServer_OnMessageReceived(s, e);
        _webSocketServer.OnInstanceMessageReceived += (s, e) => SocketServer_OnMessageInstanceReceived(s, e);
        _webSocketServer.OnDisconnect += (s, e) => SocketServer_OnDisconnect(s, e);
        // The server listens before its first wait for a connection, so one that could not listen (its port in
        // use, say) has failed already, and the host does not start.
        var server = _webSocketServer.StartServerAsync();
        if (server.IsFaulted)
        {
            await server;
        }

        // A running server's task is never awaited here, so StartAsync returns while the server
        // keeps listening.
        _logger.LogInformation("WebHost started.");
    }

    /// <summary>
    /// Called when the service is stopping
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Server stopping...");

        _webSocketServer.StopServer();
        _logger.LogInformation("WebHost stopped.");

        return Task.CompletedTask;
    }

    private async Task SocketServer_OnMessageInstanceReceived(object sender, ConnectionMessage e)
    {
        // Deserialize the message
        var message = JsonSerializer.Deserialize<WebHostSocketMessage?>(e.Message);
        if (message is null)
            return;

        if (message.MessageType == WebHostMessageType.CreateInstance)
        {
            var instanceId = message.InstanceId!;
            // The old entry is removed before the new one is added, so a repeated registration of
            // the same instance id replaces its socket. An existing routing entry is kept.
            _clients.TryRemove(instanceId, out _);
            _router.CreateInstance(instanceId);
            _clients.TryAdd(instanceId, e.Socket);
            _instances.TryAdd(e.SocketId, instanceId);
            await SendMessageAsync(instanceId, new DataMessage("OK"));
        }

        if (message.MessageType == WebHostMessageType.SendMessage)
        {
            _broadcastManager.StopHandling(message.InstanceId!);
            // The payload is base64-encoded UTF-8 JSON, and an invalid base64 string throws
            // FormatException here.
            var rawBytes = Convert.FromBase64String(message.Data!);
            var jsonString = Encoding.UTF8.GetString(rawBytes);
            // This call returns at once because the work runs on a background task, so the
            // instance gets no reply from this handler.
            DataMessageHandler(message.InstanceId!, jsonString);
        }
    }

    private async Task SocketServer_OnMessageReceived(object sender, ConnectionMessage e)
    {
        _logger.LogTrace("Received from WebSocket: {SocketId} - {Message}\n\n", e.SocketId, e.Message);

        if (string.IsNullOrEmpty(e.Message) || e.Message.Equals(UndefinedMessage, StringComparison.InvariantCultureIgnoreCase))
        {
            return;
        }

        var jsonString = e.Message;
        // A message starting with '#' is a service message and never reaches the data path below.
        if (jsonString[0] == '#')
        {
            // Service message
            ServiceMessageHandler(jsonString, e.SocketId);
            return;
        }

        // While a click watch is on, every non-service message goes to the watcher and none is
        // routed.
        if (_eventCatchWatcher.IsWatch)
        {
            _eventCatchWatcher.HandleEventCatch(jsonString);
            return;
        }

        // Data message
        var dataMessage = new DataMessage(jsonString);

        // Handle broadcast Message
        if (_broadcastManager.HandleBroadcastSocketMessage(e.SocketId, jsonString, out var action))
        {
            return;
        }

        // If the broadcast manager did not consume the message but matched it to an instance, only
        // that instance gets it. An AttachUrl reply also binds the replying socket to that
        // instance, so its later messages route directly.
        if (action?.InstanceId is not null)
        {
            if (action.BroadcastFunctions == BroadcastFunctions.AttachUrl)
            {
                _router.AddSocket(action.InstanceId, e.SocketId);
            }

            await SendMessageAsync(action.InstanceId, dataMessage);
            return;
        }

        // multicast
        var instanceIds = _router.GetInstanceIdsFromSocket(e.SocketId);
        // The socket is bound to no instance. A ClickElement event goes to every instance and is
        // kept for a later Check. Anything else is forwarded once to the instance whose broadcast
        // included this socket, since that broadcast record is removed.
        if (instanceIds.Count == 0)
        {
            if (IsEventCatcherClick(jsonString))
            {
                // Intercepts a .click() event on a page
                instanceIds = _router.GetInstanceIds();
                _eventCatchWatcher.IsCatch = true;
                _eventCatchWatcher.Message = jsonString;
            }
            else
            {
                var broadcastInstanceId = _connectionManager.GetBroadcastInstance(e.SocketId);
                if (!string.IsNullOrEmpty(broadcastInstanceId))
                {
                    _connectionManager.RemoveBroadcast(broadcastInstanceId);
                    await SendMessageAsync(broadcastInstanceId, dataMessage);
                }
            }
        }


        // Reverse для корректного порядка
        foreach (var id in instanceIds.Reverse())
        {
            // An empty list, as after a broadcast reply, sends nothing more. Each send awaits the
            // previous one, so instances receive the message in the reverse of the routing table's
            // order.
            await SendMessageAsync(id, dataMessage);
        }
    }

    private async Task SocketServer_OnDisconnect(object sender, string socketId)
    {
        // Only the first instance holding the socket is told; other instances bound to the same
        // socket get nothing here.
        var instanceId = _router.GetInstanceIdFromSocket(socketId);
        if (!string.IsNullOrEmpty(instanceId))
        {
            await SendMessageAsync(instanceId, new DataMessage(DefaultDisconnectMessage));
        }
    }

    private void ServiceMessageHandler(string message, string socketId)
    {
        _logger.LogTrace("{SocketId}: Service message processing started: {Message}", socketId, message);

        if (message.StartsWith(WaitBrowserOperationKey))
        {
            // The text after the prefix is a JSON array of [instanceId, tabId] pairs, and pairs of
            // any other length are skipped. Example: #WaitStartBrowser#[["a","7"]] binds this
            // socket to instance a with tab 7.
            var instances = JsonSerializer.Deserialize<string[][]?>(message.Replace(WaitBrowserOperationKey, string.Empty));
            if (instances == null)
            {
                _logger.LogTrace("Collection instances is null. Service message processing done.");
                return;
            }

            foreach (var item in instances)
            {
                if (item is { Length: 2 })
                {
                    var instanceId = item[0];
                    var tabId = item[1];
                    // AddSocket runs before AddTab because AddTab ignores a socket the instance
                    // lacks. Each pair adds another entry for this socket, even for the same
                    // instance.
                    _router.AddSocket(instanceId, socketId);
                    _router.AddTab(instanceId, socketId, tabId);
                    _connectionManager.SetBindConnection(socketId);
                }
            }
        }

        if (message.StartsWith(BindSocketOperationKey))
        {
            // Example: "#BindSocket#abc#" leaves "abc#" after Replace, and Trim('#') turns that
            // into "abc".
            var id = message.Replace(BindSocketOperationKey, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                _logger.LogTrace("Binding failed. Service message processing done.");
                return;
            }

            _router.AddSocket(id.Trim('#'), socketId);
        }

        _logger.LogTrace("{SocketId}: Service message processing done.", socketId);
    }


    private void DataMessageHandler(string instanceId, string jsonString)
    {
        _logger.LogTrace("Received message from pipe. {InstanceId}: {JsonString}", instanceId, jsonString);

        // Запускаем обработку сообщений в фоновом потоке, чтобы не блокировать основной поток
        _ = Task.Run(async () =>
        {
            // Добавляем задержку, чтобы обработать сообщения из пайпа как в буфере, так как падал RPA если было множество действий
            await Task.Delay(MessageDelayMs);

            // On timeout the payload is dropped and the instance gets no reply.
            if (!await messageSemaphore.WaitAsync(TimeSpan.FromSeconds(5)))
            {
                // Если не получилось дождаться семафора за 5 секунд - выходим
                _logger.LogWarning("Timeout waiting for semaphore for instance {InstanceId}", instanceId);
                return;
            }

            try
            {
                // The socket list is read under the semaphore, and HandleCommonFunctions may
                // replace it with every connection id for watch and broadcast commands.
                var socketIds = _router.GetSocketIds(instanceId);
                socketIds = await HandleCommonFunctions(instanceId, jsonString, socketIds);

                // 1. Проверяем сокеты
                int errorCount = 0;
                var activeSocketIds = new List<string>();
                var socketToCleanup = new List<string>();

                // Distinct drops duplicate entries. Instance sockets in _instances are neither
                // sent to nor cleaned up. A socket is active only if the connection manager has it
                // and its state is Open.
                foreach (var socketId in socketIds.Distinct())
                {
                    if (!_instances.ContainsKey(socketId))
                    {
                        var connection = _connectionManager.GetConnection(socketId);
                        if (connection != null && connection.Socket.State == WebSocketState.Open)
                        {
                            activeSocketIds.Add(socketId);
                        }
                        else
                        {
                            socketToCleanup.Add(socketId);
                        }
                    }
                }

                // 2. Очищаем невалидные сокеты
                foreach (var socketId in socketToCleanup)
                {
                    // This removes the socket from every instance, not just this one.
                    _router.RemoveSocket(socketId);
                    _connectionManager.RemoveConnection(socketId);
                }

                // 3. Broadcast если нет активных сокетов
                if (activeSocketIds.Count == 0)
                {
                    // The broadcast throws SocketException when no free sockets exist or every
                    // send fails. The outer catch then turns that into an error reply to the
                    // instance.
                    await BroadcastHandlerAsync(instanceId, jsonString);
                    return;
                }

                // 4. Отправляем последовательно ожидая ответ от браузера, чтоб отловить сообщения от RPA на ошибки
                foreach (var socketId in activeSocketIds)
                {
                    try
                    {
                        // Only SocketException is handled per socket. Any other exception ends the
                        // loop and goes to the outer catch.
                        await _webSocketServer.SendDataToExtensionAsync(socketId, jsonString);
                    }
                    catch (SocketException ex)
                    {
                        _logger.LogWarning("Failed to send to socket {SocketId}: {Message}", socketId, ex.Message);
                        _router.RemoveSocket(socketId);
                        _connectionManager.RemoveConnection(socketId);
                        errorCount++;
                    }
                }

                // 5. Если все сокеты не работают - перепробуем броадкастом
                if (errorCount >= activeSocketIds.Count)
                {
                    await BroadcastHandlerAsync(instanceId, jsonString);
                }
            }
            catch (Exception ex)
            {
                // Вызывается например когда нажали на закрытие браузера
                _logger.LogError(ex, "Error processing message for instance {InstanceId}", instanceId);
                // The reply is a JSON object with a single exception field, such as
                // {"exception":"Error. <message>"}.
                var dataMessage = new DataMessage(JsonSerializer.Serialize(new { exception = "Error. " + ex.Message }));
                await SendMessageAsync(instanceId, dataMessage);
            }
            finally
            {
                // Release runs only after a successful wait, because the timeout path returns
                // before the try block.
                messageSemaphore.Release();
            }
        });
    }

    private async Task<ICollection<string>> HandleCommonFunctions(string instanceId, string jsonString, ICollection<string> socketIds)
    {
        // A payload can be both a watch command and a broadcast command, and each match widens the
        // targets to every connection id. The payload is still sent to those sockets afterwards.
        var eventCatchFunction = EventCatchWatcher.GetEventCatchFunction(jsonString);
        if (eventCatchFunction != EventCatchFunction.None)
        {
            socketIds = _connectionManager.GetAllConnectionIds();
            await HandleEventCatcherLoopAsync(instanceId, eventCatchFunction);
        }

        var broadcastFunction = BroadcastManager.GetBroadcastFunction(jsonString);
        if (broadcastFunction != BroadcastFunctions.None)
        {
            socketIds = _connectionManager.GetAllConnectionIds();
            if (broadcastFunction == BroadcastFunctions.Highlight)
            {
                // Highlight gets an immediate completion reply before the payload is sent to the
                // sockets.
                await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
            }

            // The manager receives an array copy of the target ids.
            _broadcastManager.StartHandling(instanceId, [.. socketIds]);
        }

        return socketIds;
    }

    /// <summary>
    /// Intercepts a click on a page
    /// Guards page change - Does not allow to send a response to the RPA when the page has changed
    /// </summary>
    /// <param name="instanceId"></param>
    /// <param name="eventCatchFunction"></param>
    /// <returns></returns>
    private async Task HandleEventCatcherLoopAsync(string instanceId, EventCatchFunction eventCatchFunction)
    {
        if (eventCatchFunction == EventCatchFunction.Start)
        {
            _eventCatchWatcher.IsWatch = true;
            await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
        }

        if (eventCatchFunction == EventCatchFunction.Check)
        {
            // IsCatch and Message are set by the socket handler when a ClickElement event arrives.
            // Every Check returns the captured JSON until Stop resets the watcher.
            if (_eventCatchWatcher.IsCatch)
            {
                await SendMessageAsync(instanceId, new DataMessage(_eventCatchWatcher.Message));
            }
            else
            {
                await SendMessageAsync(instanceId, new DataMessage(CheckMessage));
            }
        }

        if (eventCatchFunction == EventCatchFunction.Stop)
        {
            _eventCatchWatcher.Reset();
            await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
        }
    }

    private async Task BroadcastHandlerAsync(string instanceId, string jsonString)
    {
        // Free connections are used only when the payload's tabId reads as 0. Any other tabId
        // yields an empty list, and the method throws.
        var broadcastSoketIds = GetBroadcastSockets(jsonString);
        if (broadcastSoketIds.Count == 0)
        {
            // Если у нас нет созданных сокетов - перезапускам рпа (исключение SocketException)
            throw new SocketException();
        }

        // The broadcast is recorded so that a reply from any of these sockets, which are bound to
        // no instance, is forwarded to this instance.
        _connectionManager.AddBroadcastInstance(instanceId, broadcastSoketIds);

        int errorCount = 0;
        foreach (var socketId in broadcastSoketIds)
        {
            // Instance sockets are skipped and count as neither sent nor failed. If every target
            // is one, errorCount stays below Count and nothing is thrown.
            if (!_instances.ContainsKey(socketId))
            {
                try
                {
                    await _webSocketServer.SendDataToExtensionAsync(socketId, jsonString);
                }
                catch
                {
                    _connectionManager.RemoveBroadcastSocket(socketId);
                    errorCount++;
                }
            }
        }

        // The method throws only when every target socket failed.
        if (broadcastSoketIds.Count == errorCount)
        {
            throw new SocketException();
        }
    }

    /// <summary>
    /// Возвращает свободные сокеты, если jsonString не явлется tabId
    /// </summary>
    /// <param name="jsonString"></param>
    /// <returns></returns>
    private List<string> GetBroadcastSockets(string jsonString)
    {
        var broadcastSockets = new List<string>();
        if (JsonExtensions.GetValueOrDefault<int>(JsonNode.Parse(jsonString)!["tabId"]) == 0)
        {
            broadcastSockets.AddRange(_connectionManager.GetFreeConnection());
        }

        return broadcastSockets;
    }

    private bool IsEventCatcherClick(string jsonString)
    {
        if (string.IsNullOrWhiteSpace(jsonString))
        {
            return false;
        }

        try
        {
            var node = JsonNode.Parse(jsonString);
            // The expected shape is {"message":{"eventType":"ClickElement"}}. A parse failure, a
            // non-string eventType or any other shape gives false.
            return node?["message"]?["eventType"]?.GetValue<string>() == "ClickElement";
        }
        catch
        {
            return false;
        }
    }

    private async Task SendMessageAsync(string instanceId, DataMessage data)
    {
        // An unknown instance id sends nothing and raises no error.
        if (_clients.TryGetValue(instanceId, out var client))
        {
            try
            {
                _logger.LogTrace("{InstanceId}: Send to pipe: {PipeData}... ", instanceId, data.PipeData);
                // Send failures are swallowed, so callers never learn whether the instance
                // received the message.
                await client.SendAsync(Encoding.UTF8.GetBytes(data.PipeData.ToString()!), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch
            {
                // Клиент закрыл соединение - игнорируем
            }
        }
    }
}
