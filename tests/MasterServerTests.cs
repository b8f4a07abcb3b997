/*
 * Tests that a GameServer configured to be listed shows up in a master server's host list, with
 * its name, two endpoints and a trailing zero integer, and drops out once stopped. A second test
 * checks that ClientApi can connect by server id through that master. StartListedServer starts
 * MasterServerCore on port 0, so the system picks the port, then points the server configuration
 * at that port. FindHost polls the master with raw Lidgren unconnected messages. Dispose runs the
 * base cleanup before stopping the master.
 */
using System;
using System.Net;
using Game;
using HockeyModules.ClientApi;
using HockeyModules.Networking.Lidgren;
using Lidgren.Network;
using MasterServer;
using Xunit;

/// <summary>
/// A GameServer that broadcasts to the master server stand-in, started here on a free loopback port.
/// </summary>
public class MasterServerTests : Loopback
{
    private readonly MasterServerCore m_Master = new MasterServerCore(0);
    private IPEndPoint m_MasterEndpoint;

    private void StartListedServer()
    {
        m_Master.Start();
        var config = new Configuration { BroadcastServer = true, ListServer = true, ServerName = "Rink", MasterServerPort = m_Master.Port };
        // The address comes from the configuration's default master IP; the assertion requires it
        // to be loopback, so the queries stay on this machine.
        m_MasterEndpoint = new IPEndPoint(IPAddress.Parse(config.MasterServerIP), m_Master.Port);
        Assert.True(IPAddress.IsLoopback(m_MasterEndpoint.Address));
        StartServer(config);
    }

    /// <summary>
    /// Asks for the host list every quarter second, reading each reply as MasterServerClient does,
    /// until the host with that id is listed (its reply) or the time is up (null).
    /// </summary>
    private NetIncomingMessage FindHost(long id, double seconds)
    {
        var client = new NetClient(new NetPeerConfiguration("game"));
        // Lidgren leaves unconnected data disabled by default, and the host list replies arrive as
        // unconnected messages.
        client.Configuration.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        client.Start();
        NetIncomingMessage found = null;
        var asked = DateTime.MinValue;
        RunUntil(() =>
        {
            // Resends the request at most every 0.25 s; asked starts at MinValue, so the first
            // pass sends at once.
            if (DateTime.UtcNow > asked.AddSeconds(0.25))
            {
                var request = client.CreateMessage();
                request.Write((byte)MasterServerMessageType.RequestHostList);
                client.SendUnconnectedMessage(request, m_MasterEndpoint);
                asked = DateTime.UtcNow;
            }
            NetIncomingMessage msg;
            while ((msg = client.ReadMessage()) != null)
            {
                // Each reply starts with a host id; only replies from the master's endpoint with a
                // matching id are kept, and the read position is left after the id for the caller.
                if (msg.MessageType == NetIncomingMessageType.UnconnectedData && msg.SenderEndPoint.Equals(m_MasterEndpoint) && msg.ReadInt64() == id)
                    found = msg;
            }
            return found != null;
        }, seconds);
        client.Shutdown("");
        return found;
    }

    [Fact]
    public void AServerIsListedWithItsDetailsUntilItStops()
    {
        StartListedServer();

        var host = FindHost(m_Server.Id, 5);

        Assert.NotNull(host);
        Assert.Equal("Rink", host.ReadString());
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 14242), host.ReadIPEndPoint());
        Assert.Equal(new IPEndPoint(IPAddress.Loopback, 14242), host.ReadIPEndPoint());
        Assert.Equal(0, host.ReadInt32());
        m_Server.Stop();
        // Clearing the Runner's server stops ticks of the stopped server; a 1 s search that then
        // finds nothing shows the master has dropped it.
        m_Runner.Server = null;
        Assert.Null(FindHost(m_Server.Id, 1));
        // Set to null so the base Dispose does not stop the server a second time.
        m_Server = null;
    }

    [Fact]
    public void AClientJoinsAServerByItsIdThroughTheIntroduction()
    {
        StartListedServer();
        Assert.NotNull(FindHost(m_Server.Id, 5));

        Connect(m_Server.Id, m_MasterEndpoint);

        Assert.True(ClientApi.Connected);
    }

    public override void Dispose()
    {
        base.Dispose();
        m_Master.Stop();
    }
}
