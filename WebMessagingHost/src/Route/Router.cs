/*
 * Keeps an in-memory routing table from instance id to the sockets bound to it, with the tab ids
 * seen on each socket. One reader-writer lock guards the table. Writers such as create, add,
 * remove and rename take the write lock. Lookups take the read lock and return new lists, so
 * callers never iterate the live sets. Reverse lookups scan every instance, because a socket may
 * belong to several; the single-result forms return the first match in dictionary enumeration
 * order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace WebMessagingHost.Route;

public class Router : IRouter
{
    private readonly ReaderWriterLockSlim _lock = new();
    /// <summary>
    /// SocketInfo does not override equality, so each set compares entries by reference. Adding the
    /// same socket id twice therefore keeps two entries.
    /// </summary>
    private readonly Dictionary<string, HashSet<SocketInfo>> _routes = [];

    public void CreateInstance(string instanceId)
    {
        using (_lock.GetWriteLock())
        {
            if (_routes.ContainsKey(instanceId))
            {
                return;
            }

            _routes.Add(instanceId, []);
        }
    }

    public void DeleteInstance(string instanceId)
    {
        using (_lock.GetWriteLock())
        {
            _routes.Remove(instanceId);
        }
    }

    public void AddSocket(string instanceId, string socketId)
    {
        // CreateInstance takes and releases the write lock itself. The lock is created without
        // recursion support, so this call must stay outside the write lock below.
        CreateInstance(instanceId);
        
        using (_lock.GetWriteLock())
        {
            var socketInfo = new SocketInfo
            {
                SocketId = socketId,
                TabIds = []
            };

            // Another thread may have deleted the instance since CreateInstance let the lock go.
            _routes.TryAdd(instanceId, []);
            _routes[instanceId].Add(socketInfo);
        }
    }

    public void AddTab(string instanceId, string socketId, string tabId)
    {
        using (_lock.GetWriteLock())
        {
            // An unknown instance or socket drops the tab without error, so AddSocket must run
            // before AddTab.
            if (!_routes.TryGetValue(instanceId, out var sockets))
            {
                return;
            }

            // When a socket has several entries, only the first one found gets the tab.
            var socketInfo = sockets.FirstOrDefault(x => x.SocketId == socketId);
            if (socketInfo == null)
            {
                return;
            }

            socketInfo.TabIds.Add(tabId);
        }
    }

    public void RemoveSocket(string instanceId, string socketId)
    {
        using (_lock.GetWriteLock())
        {
            if (!_routes.TryGetValue(instanceId, out var sockets))
            {
                return;
            }

            // The matches are copied with ToList first, because removing from the set while
            // enumerating it would throw.
            var socketInfoList = sockets.Where(socketInfo => socketInfo.SocketId == socketId).ToList();
            foreach (var socketInfo in socketInfoList)
            {
                sockets.Remove(socketInfo);
            }

        }
    }

    public void RemoveSocket(string socketId)
    {
        // An upgradeable read lets the scan run alongside readers and takes the write lock only
        // for instances that hold the socket. Only one thread at a time can hold the upgradeable
        // lock.
        using (_lock.GetUpgradeableReadLock())
        {
            foreach (var route in _routes)
            {
                // The same socket can be bound to an instance more than once; every entry goes.
                if (route.Value.Any(x => x.SocketId == socketId))
                {
                    using (_lock.GetWriteLock())
                    {
                        _routes[route.Key].RemoveWhere(x => x.SocketId == socketId);
                    }
                }
            }
        }
    }


    public ICollection<string> GetSocketIds(string instanceId)
    {
        using (_lock.GetReadLock())
        {
            if (!_routes.TryGetValue(instanceId, out var sockets))
            {
                // An unknown instance yields an empty list rather than an error.
                return [];
            }

            return sockets.Select(x => x.SocketId).ToList();
        }
    }

    public string GetInstanceIdFromSocket(string socketId)
    {
        using (_lock.GetReadLock())
        {
            foreach (var (key, sockets) in _routes)
            {
                if (sockets.Any(x => x.SocketId == socketId))
                {
                    return key;
                }
            }

            // Returns null when no instance holds the socket, and callers test the result with
            // IsNullOrEmpty.
            return default!;
        }
    }

    public string GetInstanceIdFromTab(string tabId)
    {
        using (_lock.GetReadLock())
        {
            foreach (var (key, sockets) in _routes)
            {
                if (sockets.Any(x => x.TabIds.Contains(tabId)))
                {
                    return key;
                }
            }

            // Returns null when no socket entry lists the tab.
            return default!;
        }
    }

    public ICollection<string> GetInstanceIdsFromSocket(string socketId)
    {
        using (_lock.GetReadLock())
        {
            var result = new List<string>();

            // Перебираем Dictionary<instanceId, HashSet<SocketInfo>>
            foreach (var (instanceId, sockets) in _routes)
            {
                if (sockets.Any(x => x.SocketId == socketId))
                {
                    result.Add(instanceId);
                }
            }

            return result;
        }
    }

    public ICollection<string> GetAllSocketIds()
    {
        using (_lock.GetReadLock())
        {
            var collection = new List<string>();
            foreach (var (key, sockets) in _routes)
            {
                // A socket bound to several instances, or bound twice to one, appears once per
                // entry, so callers that need unique ids must deduplicate.
                collection.AddRange(sockets.Select(x => x.SocketId));
            }

            return collection;
        }
    }

    public ICollection<string> GetInstanceIds()
    {
        using (_lock.GetReadLock())
        {
            return _routes.Keys.ToList();
        }
    }

    public void ChangeInstance(string oldInstance, string newInstance)
    {
        using (_lock.GetWriteLock())
        {
            // Throws KeyNotFoundException when oldInstance is unknown. An existing entry under
            // newInstance is replaced, together with its sockets.
            var sockets = _routes[oldInstance];
            _routes[newInstance] = sockets;
            _routes.Remove(oldInstance);
        }
    }
}

/// <summary>
/// One socket's entry within an instance's set. TabIds must be supplied at creation, because AddTab
/// adds to it without a null check.
/// </summary>
public class SocketInfo
{
    public required string SocketId { get; init; }

    public HashSet<string> TabIds { get; init; } = null!;
}
