/*
 * Declares the connection registry: add, look up and remove socket connections by id, mark them
 * bound or free, and track which broadcast instance owns which sockets. ConnectionMode names the
 * two modes, Free and Direct.
 */
using System.Collections.Concurrent;
using WebMessagingHost.Route;

namespace WebMessagingHost;

public interface IConnectionManager
{
    ICollection<string> GetAllConnectionIds();
    void AddConnection(Connection connection);
    void RemoveConnection(string id);
    Connection GetConnection(string id);
    void ClearConnections();
    void SetBindConnection(string connectionId);
    List<string> GetFreeConnection();
    void AddBroadcastInstance(string instanceId, ICollection<string> socketIds);
    void RemoveBroadcast(string instanceId);
    string GetBroadcastInstance(string socketId);
    void RemoveBroadcastSocket(string socketId);
}

public enum ConnectionMode
{
    Free,
    Direct
}
