/*
 * Queries a master server over Lidgren unconnected messages and collects the game hosts it
 * announces. Start builds the shared NetClient, GetServerList sends a one-byte host-list request
 * to MasterServerAddress, and Update, polled repeatedly, drains incoming messages. Each reply from
 * that endpoint becomes a ServerHost that is stored in HostList and raised through OnReceivedHost.
 * Start must run before GetServerList or Stop, which use s_Client without a null check; only
 * Update tolerates a client that was never started.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using Lidgren.Network;
using Client;
using HockeyModules.Networking.Lidgren;

namespace Client
{
    internal class MasterServerClient
    {
        /// <summary>
        /// The setting HOCKEY_MASTER_SERVER_IP replaces the written address.
        /// </summary>
        public static string MasterServerIP = System.Environment.GetEnvironmentVariable("HOCKEY_MASTER_SERVER_IP") ?? "203.0.113.10";
        public static int MasterServerPort = 14343;

        /// <summary>
        /// Built once during type initialization from the two fields above, which C# initializes
        /// first because they appear earlier. Assigning MasterServerIP or MasterServerPort later
        /// does not change this endpoint, and an unparsable address makes IPAddress.Parse throw,
        /// failing type initialization.
        /// </summary>
        public static readonly IPEndPoint MasterServerAddress = new IPEndPoint(IPAddress.Parse(MasterServerIP), MasterServerPort);

        /// <summary>
        /// Keyed by the host id carried in each reply, so a repeated id overwrites the earlier
        /// entry. Start replaces it with an empty dictionary.
        /// </summary>
        public Dictionary<long, ServerHost> HostList;

        public event System.Action<ServerHost, long> OnReceivedHost;

        /// <summary>
        /// Static, so every instance shares one client and each Start call replaces it.
        /// </summary>
        private static NetClient s_Client;

        public void Start()
        {
            HostList = new Dictionary<long, ServerHost>();

            // initialize net client for connecting to master server
            s_Client = new NetClient(new NetPeerConfiguration("game"));
            // Lidgren leaves unconnected data disabled by default; without this, the master
            // server's replies would never come out of ReadMessage.
            s_Client.Configuration.EnableMessageType(NetIncomingMessageType.UnconnectedData);
            s_Client.Configuration.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
            s_Client.Start();
        }

        public void Stop()
        {
            s_Client.Shutdown("bye");
        }

        public void GetServerList()
        {
            Debug.Log("Getting server list...");

            // create message
            var msg = s_Client.CreateMessage();
            msg.Write((byte)MasterServerMessageType.RequestHostList); // write packet to client discovery
            s_Client.SendUnconnectedMessage(msg, MasterServerAddress);
        }

        public void Update()
        {
            if (s_Client == null)
                return;

            NetIncomingMessage msg;
            // Reads until the queue is empty, so one Update handles every message received since
            // the last call.
            while ((msg = s_Client.ReadMessage()) != null)
            {
                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.VerboseDebugMessage:
                    case NetIncomingMessageType.DebugMessage:
                    case NetIncomingMessageType.WarningMessage:
                    case NetIncomingMessageType.ErrorMessage:
                        {
                            Debug.LogWarning("NetIncomingMessage: " + msg.ReadString());
                        }
                        break;

                    case NetIncomingMessageType.UnconnectedData:
                        {
                            // Unconnected data from any other endpoint is ignored.
                            if (msg.SenderEndPoint.Equals(MasterServerAddress))
                            {
                                // master server response for host list
                                var hostId = msg.ReadInt64();
                                var name = msg.ReadString();
                                var localEndpoint = msg.ReadIPEndPoint();
                                var externalEndpoint = msg.ReadIPEndPoint();
                                var playerCount = msg.ReadInt32();
                                ServerHost serverHost = new ServerHost(name, localEndpoint, externalEndpoint, playerCount);
                                Debug.Log("Received host: " + name + " - " + externalEndpoint + " | " + serverHost.PlayerCount + "/" + serverHost.MaxPlayers + " - " + serverHost.Spectators);

                                HostList[hostId] = serverHost;

                                // broadcast server found event
                                if (OnReceivedHost != null)
                                    OnReceivedHost(serverHost, hostId);
                            }
                        }
                        break;
                }
            }
        }
    }
}
