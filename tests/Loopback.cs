/*
 * Sets up a loopback game server with clients for network tests. StartServer resets the player
 * loop, loads the Rink scene and starts a GameServer. It then adds a Runner object whose
 * FixedUpdate ticks the server and whose Update pumps ClientApi and every registered Peer.
 * Connect, JoinRoom, ConnectPeer and JoinPeer start their work, mostly as coroutines on that
 * Runner, then step the player loop until the expected reply appears. StartServer therefore has to
 * run first. Dispose disconnects ClientApi, stops the peers and the server, and resets the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using Game;
using HockeyModules.ClientApi;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using HockeyModules.Networking.Lidgren;
using HockeyModules.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A GameServer on the host's rink (its Server scene without 001's Server component), ticked from
/// FixedUpdate as that component does, and ClientApi listening every frame as ClientApiTest does.
/// Other clients are LidgrenClients with a handler that keeps what they receive.
/// </summary>
public abstract class Loopback : IDisposable
{
    /// <summary>
    /// The server advances once per fixed step, while the clients read incoming messages once per
    /// frame.
    /// </summary>
    protected class Runner : MonoBehaviour
    {
        public GameServer Server;
        public readonly List<Peer> Peers = new List<Peer>();

        private void FixedUpdate()
        {
            // Server is null until StartServer assigns it, and a test can clear it after stopping
            // the server itself, so a stopped server is not ticked.
            if (Server != null)
                Server.Tick();
        }

        private void Update()
        {
            ClientApi.Listen();
            Peers.ForEach(x => x.Listen());
        }
    }

    /// <summary>
    /// A second client on the Lidgren transport that records each registered DTO it receives, in
    /// arrival order, for assertions.
    /// </summary>
    protected class Peer : IncomingDataHandler
    {
        public readonly LidgrenClient Client = new LidgrenClient("game");
        public readonly List<ISerializable> Received = new List<ISerializable>();
        public AuthResponse Auth;
        public int PlayerId;

        public Peer()
        {
            foreach (var type in new[] { typeof(JoinRoomResponse), typeof(PlayerJoinedRoomDto), typeof(PlayerLeftRoomDto), typeof(PlayerJoinedGameDto), typeof(PlayerLeftGameDto), typeof(EmoteDto) })
                Client.RegisterDtoHandler(type, this);
        }

        protected override void Process(IncomingData data)
        {
            Received.Add(data.Data);
            // PlayerId stays 0 until a JoinRoomResponse arrives, and JoinPeer waits on exactly
            // that.
            if (data.Data is JoinRoomResponse)
                PlayerId = ((JoinRoomResponse)data.Data).PlayerId;
        }

        // Not while Connect reads the peer itself.
        public void Listen()
        {
            // Auth is only set by the Connect callback, so a null Auth means the handshake is
            // unfinished and the peer is skipped.
            if (Auth == null)
                return;
            Client.HandleMessages();
            ProcessMessageQueue();
        }

        public IEnumerator Connect(string name)
        {
            Client.Start();
            // Port 14242 on loopback is the server's game port; the callback stores the
            // AuthResponse that ConnectPeer polls for.
            yield return Client.Connect(new IPEndPoint(IPAddress.Loopback, 14242), new AuthRequest { Name = name, NameLength = name.Length }, x => Auth = x);
        }
    }

    protected Runner m_Runner;
    protected GameServer m_Server;

    /// <summary>
    /// Resetting first means no objects from an earlier test keep ticking; the single step lets the
    /// rink scene load before the GameServer starts.
    /// </summary>
    protected void StartServer(Configuration config)
    {
        PlayerLoop.Reset();
        SceneManager.Register("Rink", Host.ServerScene.BuildRink);
        SceneManager.LoadScene("Rink");
        PlayerLoop.Step();
        m_Server = new GameServer(config);
        m_Server.Start();
        m_Runner = new GameObject("Runner").AddComponent<Runner>();
        m_Runner.Server = m_Server;
    }

    protected Configuration StartServer(bool ai = false)
    {
        // Broadcasting is off, so these servers do not contact a master server.
        var config = new Configuration { AIEnabled = ai, BroadcastServer = false };
        StartServer(config);
        return config;
    }

    protected GameController Controller
    {
        get
        {
            // Reads the private room and then its controller by reflection; if either field is
            // renamed, this throws a NullReferenceException.
            var room = typeof(GameServer).GetField("m_Room", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Server);
            return (GameController)typeof(GameRoom).GetField("GameController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(room);
        }
    }

    /// <summary>
    /// Steps frames until the condition holds or the time runs out; its result is what the tests
    /// assert.
    /// </summary>
    protected static bool RunUntil(Func<bool> condition, double seconds = 5)
    {
        return PlayerLoop.Run(condition, TimeSpan.FromSeconds(seconds));
    }

    /// <summary>
    /// Connects ClientApi to the local server and waits for the init response and a game state.
    /// </summary>
    protected void Connect(long gameId = 0, IPEndPoint master = null)
    {
        m_Runner.StartCoroutine(ClientApi.Connect("Ann", gameId, new IPEndPoint(IPAddress.Parse(Network.player.ipAddress), Network.player.port), master, master == null));
        // The 15 s limit covers both the init response, which creates Cache, and a first game
        // state.
        Assert.True(RunUntil(() => ClientApi.Cache != null && ClientApi.Cache.GameState != null, 15));
    }

    protected HockeyModules.ClientApi.CacheObjects.Player JoinRoom()
    {
        HockeyModules.ClientApi.CacheObjects.Player player = null;
        // Only the callback sets player; if it never fires, RunUntil fails after the default five
        // seconds.
        ClientApi.JoinRoom("Ann", x => player = x, () => { });
        Assert.True(RunUntil(() => player != null));
        return player;
    }

    protected Peer ConnectPeer(string name)
    {
        var peer = new Peer();
        // Added to the Runner before connecting, so Update starts pumping the peer as soon as Auth
        // is set.
        m_Runner.Peers.Add(peer);
        m_Runner.StartCoroutine(peer.Connect(name));
        Assert.True(RunUntil(() => peer.Auth != null, 15));
        return peer;
    }

    /// <summary>
    /// Another client that has joined the room.
    /// </summary>
    protected Peer JoinPeer(string name)
    {
        var peer = ConnectPeer(name);
        // Auth code 1 is required before the join request is sent by hand as a reliable ordered
        // packet.
        Assert.Equal(1, peer.Auth.Code);
        var packet = new Packet(EPacketType.JoinRoomRequest, new JoinRoomRequest { RequestId = 1, PlayerName = name });
        peer.Client.SendMessage(packet.Serialize(), EDeliveryMethod.ReliableOrdered, EMessageChannel.Default);
        Assert.True(RunUntil(() => peer.PlayerId != 0));
        return peer;
    }

    public virtual void Dispose()
    {
        ClientApi.Disconnect();
        // Both fields are null if StartServer never ran, and a test may clear m_Server after
        // stopping it itself.
        if (m_Runner != null)
            m_Runner.Peers.ForEach(x => x.Client.Stop());
        if (m_Server != null)
            m_Server.Stop();
        PlayerLoop.Reset();
    }
}
