/*
 * Unit tests that drive Router and ConnectionManager directly, with no network traffic. Router
 * maps instance ids to socket ids and tab ids in both directions. The Router tests check that one
 * socket can serve several instances, that removing a socket clears it from every instance, and
 * that creating an existing instance again keeps its routes. The ConnectionManager tests check
 * that binding a connection takes it off the free list, and how broadcast entries per socket are
 * added and removed.
 */
using System.Net.WebSockets;
using WebMessagingHost;
using WebMessagingHost.Route;
using Xunit;

namespace Program.Tests.WebMessagingHost;

/// <summary>
/// The routes that binding, relay and disconnect rest on
/// </summary>
public class RouterTests
{
    [Fact]
    public void SocketBoundToSeveralInstancesIsRoutedToEachAndRemovedFromAll()
    {
        var router = new Router();
        router.AddSocket("robot-1", "socket-a");
        router.AddSocket("robot-2", "socket-a");
        router.AddSocket("robot-2", "socket-b");

        // Order() sorts each result, so the assertion does not depend on enumeration order.
        Assert.Equal(["robot-1", "robot-2"], router.GetInstanceIdsFromSocket("socket-a").Order());
        Assert.Equal(["socket-a", "socket-b"], router.GetSocketIds("robot-2").Order());
        // A duplicate bind just before removal must still leave no trace after a single
        // RemoveSocket.
        router.AddSocket("robot-2", "socket-a");

        router.RemoveSocket("socket-a");

        Assert.Empty(router.GetInstanceIdsFromSocket("socket-a"));
        Assert.Equal(["socket-b"], router.GetSocketIds("robot-2"));
        // Instances stay known after losing their sockets.
        Assert.Equal(["robot-1", "robot-2"], router.GetInstanceIds().Order());
    }

    [Fact]
    public void CreatingAnInstanceAgainKeepsItsSocketsAndTabs()
    {
        var router = new Router();
        router.AddSocket("robot-1", "socket-a");
        router.AddTab("robot-1", "socket-a", "7");

        router.CreateInstance("robot-1");

        Assert.Equal(["socket-a"], router.GetSocketIds("robot-1"));
        Assert.Equal("robot-1", router.GetInstanceIdFromTab("7"));
        Assert.Equal("robot-1", router.GetInstanceIdFromSocket("socket-a"));
        // An unknown socket yields null, and an unknown instance yields an empty list rather than
        // an error.
        Assert.Null(router.GetInstanceIdFromSocket("socket-b"));
        Assert.Empty(router.GetSocketIds("robot-2"));
    }
}

/// <summary>
/// The free and bound connections, and the instance a broadcast went out for
/// </summary>
public class ConnectionManagerTests
{
    [Fact]
    public void BoundConnectionIsNoLongerFree()
    {
        var manager = new ConnectionManager();
        // The ClientWebSocket is never connected; the manager only holds it here.
        manager.AddConnection(new Connection("socket-a", new ClientWebSocket()));
        manager.AddConnection(new Connection("socket-b", new ClientWebSocket()));

        manager.SetBindConnection("socket-a");

        Assert.Equal(["socket-b"], manager.GetFreeConnection());
        Assert.Equal(["socket-a", "socket-b"], manager.GetAllConnectionIds().Order());
        Assert.Equal(ConnectionMode.Direct, manager.GetConnection("socket-a").Mode);
    }

    [Fact]
    public void BroadcastInstanceIsKeptPerSocketUntilRemoved()
    {
        var manager = new ConnectionManager();
        manager.AddConnection(new Connection("socket-c", new ClientWebSocket()));
        // Broadcast entries can name sockets that were never added as connections, such as
        // socket-a and socket-b.
        manager.AddBroadcastInstance("robot-1", ["socket-a", "socket-b", "socket-c"]);
        manager.AddBroadcastInstance("robot-2", ["socket-d"]);

        manager.RemoveBroadcastSocket("socket-a");
        // RemoveConnection also drops the socket's broadcast entry, which the asserts below check
        // for socket-c.
        manager.RemoveConnection("socket-c");

        Assert.Null(manager.GetBroadcastInstance("socket-a"));
        Assert.Null(manager.GetBroadcastInstance("socket-c"));
        Assert.Null(manager.GetConnection("socket-c"));
        Assert.Equal("robot-1", manager.GetBroadcastInstance("socket-b"));

        // Only the sockets recorded for robot-1 are cleared; robot-2's entry must stay.
        manager.RemoveBroadcast("robot-1");

        Assert.Null(manager.GetBroadcastInstance("socket-b"));
        Assert.Equal("robot-2", manager.GetBroadcastInstance("socket-d"));
    }
}
