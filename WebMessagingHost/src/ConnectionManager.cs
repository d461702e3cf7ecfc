/*
 * Holds two thread-safe maps: socket id to connection, and socket id to the instance a broadcast
 * was sent for. Binding a connection makes it Direct, which drops it from the free list. Removing
 * or clearing connections also drops their broadcast entries, so no stale socket id keeps an
 * instance.
 */
using System.Collections.Concurrent;

namespace WebMessagingHost;

/// <summary>
/// The extensions' connections by id, and which instance a broadcast was sent for on each socket
/// </summary>
public class ConnectionManager : IConnectionManager
{
    private readonly ConcurrentDictionary<string, Connection> _connections = new();
    private readonly ConcurrentDictionary<string, string> _broadcastInstances = new();

    public ICollection<string> GetAllConnectionIds()
    {
        // Returns a copy, so callers may iterate it while connections come and go.
        return _connections.Keys.ToList();
    }

    public void AddConnection(Connection connection)
    {
        // Indexer assignment: a second connection with the same id replaces the first.
        _connections[connection.Id] = connection;
    }

    public void RemoveConnection(string id)
    {
        _connections.TryRemove(id, out _);
        _broadcastInstances.TryRemove(id, out _);
    }

    public Connection GetConnection(string id)
    {
        // Unknown ids give null despite the non-nullable return type, so callers have to check the
        // result.
        return _connections.TryGetValue(id, out var connection) ? connection : null!;
    }

    public void ClearConnections()
    {
        _connections.Clear();
        _broadcastInstances.Clear();
    }

    public void SetBindConnection(string connectionId)
    {
        // An unknown id is ignored. A Direct connection is no longer returned by
        // GetFreeConnection.
        if (_connections.TryGetValue(connectionId, out var connection))
        {
            connection.Mode = ConnectionMode.Direct;
        }
    }

    public List<string> GetFreeConnection()
    {
        return _connections.Values.Where(x => x.Mode == ConnectionMode.Free).Select(x => x.Id).ToList();
    }

    public void AddBroadcastInstance(string instanceId, ICollection<string> socketIds)
    {
        foreach (var socketId in socketIds)
        {
            // Each socket maps to one instance at a time, so a later broadcast for the same socket
            // overwrites the earlier one.
            _broadcastInstances[socketId] = instanceId;
        }
    }

    public void RemoveBroadcast(string instanceId)
    {
        // ConcurrentDictionary allows removal while enumerating. Every socket mapped to instanceId
        // is dropped and the others stay.
        foreach (var (socketId, id) in _broadcastInstances)
        {
            if (id == instanceId)
            {
                _broadcastInstances.TryRemove(socketId, out _);
            }
        }
    }

    public string GetBroadcastInstance(string socketId)
    {
        return _broadcastInstances.TryGetValue(socketId, out var instanceId) ? instanceId : null!;
    }

    public void RemoveBroadcastSocket(string socketId)
    {
        _broadcastInstances.TryRemove(socketId, out _);
    }
}
