/*
 * Declares the routing table from instance ids to their sockets and each socket's tab ids. It
 * offers lookups in both directions, removal from one instance or from all of them, and renaming
 * an instance.
 */
namespace WebMessagingHost.Route;

public interface IRouter
{
    void AddTab(string instanceId, string socketId, string tabId);
    void AddSocket(string instanceId, string socketId);
    void CreateInstance(string instanceId);
    void DeleteInstance(string instanceId);
    string GetInstanceIdFromSocket(string socketId);
    ICollection<string> GetInstanceIdsFromSocket(string socketId);
    string GetInstanceIdFromTab(string tabId);
    ICollection<string> GetSocketIds(string instanceId);
    ICollection<string> GetAllSocketIds();
    ICollection<string> GetInstanceIds();
    void RemoveSocket(string instanceId, string socketId);
    void RemoveSocket(string socketId);
    void ChangeInstance(string oldInstanceId, string newInstanceId);
}
