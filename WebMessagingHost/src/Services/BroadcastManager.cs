using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace WebMessagingHost.Services;

/// <summary>
/// Picks the answer to a request that went to every socket: the first reply that is not a failure
/// (an "exception" field), or the last failure when every socket failed
/// </summary>
internal class BroadcastManager
{
    private readonly ConcurrentDictionary<string, Handling> _handlings = new();

    public void StartHandling(string instanceId, string[] socketIds)
    {
        _handlings[instanceId] = new Handling { WaitingSockets = [.. socketIds] };
    }

    public void StopHandling(string instanceId)
    {
        _handlings.TryRemove(instanceId, out _);
    }

    /// <summary>
    /// True: the reply stops here (not the answer, or the answer came already). False with an action: the answer,
    /// for action.InstanceId. False without: no broadcast waits for this socket
    /// </summary>
    public bool HandleBroadcastSocketMessage(string socketId, string jsonString, out BroadcastAction? action)
    {
        action = null;
        foreach (var (instanceId, handling) in _handlings)
        {
            lock (handling)
            {
                if (!handling.WaitingSockets.Remove(socketId))
                {
                    continue;
                }

                var failed = IsFailure(jsonString);
                if (handling.Answered || (failed && handling.WaitingSockets.Count > 0))
                {
                    return true;
                }

                handling.Answered = true;
                action = new BroadcastAction(instanceId, failed ? BroadcastFunctions.None : GetBroadcastFunction(jsonString));
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the robot's request (or the reply that names it): "function" is a BroadcastFunctions name, e.g. attachUrl
    /// </summary>
    public static BroadcastFunctions GetBroadcastFunction(string jsonString)
    {
        var function = RequestFunction.Read(jsonString);
        return Enum.GetValues<BroadcastFunctions>().FirstOrDefault(x =>
            x != BroadcastFunctions.None && string.Equals(x.ToString(), function, StringComparison.OrdinalIgnoreCase));
    }

    private static bool IsFailure(string jsonString)
    {
        try
        {
            return JsonNode.Parse(jsonString)?["exception"] is not null;
        }
        catch
        {
            return false;
        }
    }

    private sealed class Handling
    {
        public required HashSet<string> WaitingSockets { get; init; }

        public bool Answered { get; set; }
    }
}

internal record BroadcastAction(string InstanceId, BroadcastFunctions BroadcastFunctions);
