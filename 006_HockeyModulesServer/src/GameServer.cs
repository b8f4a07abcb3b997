/*
 * Runs the hockey game server. It owns the network server, the room with its game controller, and
 * the handlers for sessions, game events, admin commands and emotes, all wired together in the
 * constructor. Tick is the main loop: it advertises the server, pulls network messages, processes
 * the session and emote queues, advances the game, sends a throttled state snapshot and finally
 * runs queued admin commands. AdminCommands calls back into Kick, Ban and ClearBans, and
 * disconnects are routed to the session manager.
 */
using Game;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking.Types;
using Debug = UnityEngine.Debug;
using Network = UnityEngine.Network;
using HockeyModules.Networking.Lidgren;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Server
{
    public partial class GameServer
    {
        readonly GameRoom m_Room;
        readonly LidgrenServer m_Server;
        readonly SessionManager m_SessionManager;
        readonly GameEventManager m_GameEventManager;
        readonly AdminCommands m_AdminCommands;
        readonly EmoteRouter m_EmoteRouter;
        readonly SoundEvents m_SoundEvents = new SoundEvents();

        public long Id { get { return m_Server.Id; } }

        string m_ServerName;
        bool m_Broadcast;
        bool m_ListServer;
        TimeSpan m_BroadcastInterval = TimeSpan.FromSeconds(10);
        DateTime m_LastBroadcast = DateTime.MinValue;
        List<string> m_BannedIps = new List<string>();

        IPEndPoint m_ServerEndpoint;
        IPEndPoint m_MasterServerEndpoint;

        DateTime m_LastSend = DateTime.MinValue;
        TimeSpan m_SendInterval = TimeSpan.FromMilliseconds(50);

        public GameServer(Configuration config)
        {
            m_Broadcast = config.BroadcastServer;
            m_ListServer = config.ListServer;
            // The advertised endpoint combines the local IP reported by Unity's Network.player
            // with the configured game port.
            m_ServerEndpoint = new IPEndPoint(IPAddress.Parse(Network.player.ipAddress), config.GameServerPort);
            m_MasterServerEndpoint = new IPEndPoint(IPAddress.Parse(config.MasterServerIP), config.MasterServerPort);
            m_ServerName = config.ServerName;
            // The network server is created first because every handler built below registers with
            // it or sends through it.
            m_Server = new LidgrenServer(config.GameServerPort, InitializeNewConnection);
            m_Room = new GameRoom(config);
            m_SessionManager = new SessionManager(m_Room, m_Server);
            m_Server.OnDisconnected += Disconnect;
            // The event manager subscribes to the controller's events, so the room must already
            // exist at this point.
            m_GameEventManager = new GameEventManager(m_Server, m_Room.GameController.Events);
            m_AdminCommands = new AdminCommands(config.AdminPassword, m_Server, m_Room, this);
            m_EmoteRouter = new EmoteRouter(m_Server);
        }

        public void Start()
        {
            m_Server.Start();
            Logger.Trace("Starting server on port {0}", m_Server.Port);
        }

        public void Stop()
        {
            Logger.Trace("Stopping server.");

            if (m_Broadcast)
            {
                // Deregistration mirrors Broadcast and happens only when broadcasting is enabled.
                m_Server.DeregisterWithMasterServer(m_MasterServerEndpoint);
            }
            m_Server.Stop();
        }

        public void Kick(int playerId, string reason)
        {
            GamePlayer player;
            if (m_Room.Players.TryGetValue(playerId, out player))
            {
                m_Server.Kick(player.ConnectionId, reason);
            }
            else
            {
                Debug.LogWarning("Tried to kick unknown player " + playerId);
            }
        }

        public void Ban(int playerId, string reason)
        {
            GamePlayer player;
            if (m_Room.Players.TryGetValue(playerId, out player))
            {
                // The string returned by Kick is added to the ban list without a duplicate check.
                m_BannedIps.Add(m_Server.Kick(player.ConnectionId, reason));
            }
            else
            {
                Debug.LogWarning("Tried to ban unknown player " + playerId);
            }
        }

        public void ClearBans()
        {
            // A new list replaces the old one rather than being cleared in place.
            m_BannedIps = new List<string>();
        }

        public void Tick()
        {
            // Broadcast is rate-limited internally, so on most ticks it does nothing.
            Broadcast();

            // HandleMessages fills the handlers' queues, so it must run before the
            // ProcessMessageQueue calls below.
            m_Server.HandleMessages();

            /* Process Messages on the Queue */
            m_SessionManager.ProcessMessageQueue();

            m_EmoteRouter.ProcessMessageQueue();

            m_Room.Tick();

            // The 50 ms interval caps state sends at about 20 per second; because m_LastSend
            // starts at DateTime.MinValue, the first tick sends immediately.
            if (m_LastSend + m_SendInterval < DateTime.UtcNow)
            {
                SendGameState();
                m_LastSend = DateTime.UtcNow;
            }

            // Admin commands are processed last, after the game has advanced and any state
            // snapshot for this tick has gone out.
            m_AdminCommands.ProcessMessageQueue();
        }

        void SendGameState()
        {
            var dto = m_Room.GameController.ToDto(m_SoundEvents.GetEvents());
            // Sound events are reset right after being read, so the next snapshot starts
            // collecting afresh.
            m_SoundEvents.Reset();
            var packet = new Packet(EPacketType.HockeyPlayerState, dto);
            // Unreliable sequenced delivery may drop snapshots, and each snapshot carries the full
            // state.
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.UnreliableSequenced, (int)EMessageChannel.GameEvents);
        }

        void Disconnect(IMessage message)
        {
            // The session manager resolves the player from the connection and removes them from
            // the room.
            m_SessionManager.LeaveRoom(message.Connection);
            
            Logger.Trace("{0} disconnected.", message.Connection.Ip);
        }

        private void Broadcast()
        {
            // Registration repeats every 10 seconds, and only while broadcasting is on and a
            // connection slot is free; DateTime.MinValue makes the first eligible tick register at
            // once.
            if (m_Broadcast && m_LastBroadcast + m_BroadcastInterval < DateTime.UtcNow && m_Server.ConnectionCount < m_Server.MaxConnections)
            {
                m_LastBroadcast = DateTime.UtcNow;
                m_Server.RegisterWithMasterServer(m_ServerEndpoint, m_MasterServerEndpoint, m_ServerName, m_Server.ConnectionCount, m_ListServer);
            }
        }

        /// <summary>
        /// For testing game logic in a replay style
        /// </summary>
        public void RunTests()
        {
            m_Room.GameController.RunTests();
        }
    }
}
