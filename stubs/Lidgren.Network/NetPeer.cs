// Stand-in replacement for the Lidgren networking library (Lidgren.Network): a peer on one UDP
// socket, doing the work through LiteNetLib (reliable channels, unconnected messages, NAT punching).
using System;
using System.Collections.Generic;
using System.Net;
using LiteNetLib;

namespace Lidgren.Network
{
    /// <summary>
    /// What arrives is queued and handed out by ReadMessage, on the caller's thread.
    /// </summary>
    public class NetPeer
    {
        // The hail that approves a connection travels on a channel of its own, after the 32 that
        // each delivery method offers.
        internal const byte k_HailChannel = 32;

        readonly NetManager m_Manager;
        readonly Queue<NetIncomingMessage> m_Messages = new Queue<NetIncomingMessage>();
        readonly List<NetConnection> m_Connections = new List<NetConnection>();

        public NetPeerConfiguration Configuration { get; private set; }

        /// <summary>
        /// Random for each peer; the remote side sees it as NetConnection.RemoteUniqueIdentifier.
        /// </summary>
        public long UniqueIdentifier { get; private set; }

        public int Port { get { return m_Manager.LocalPort; } }

        /// <summary>
        /// The connections that are connected now.
        /// </summary>
        public List<NetConnection> Connections
        {
            get { return m_Connections.FindAll(x => x.Status == NetConnectionStatus.Connected); }
        }

        public int ConnectionsCount { get { return Connections.Count; } }

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
            UniqueIdentifier = Random.Shared.NextInt64();

            var listener = new EventBasedNetListener();
            listener.ConnectionRequestEvent += OnConnectionRequest;
            listener.NetworkReceiveEvent += OnReceive;
            listener.PeerDisconnectedEvent += OnPeerDisconnected;
            listener.NetworkReceiveUnconnectedEvent += (from, reader, type) =>
                Enqueue(new NetIncomingMessage(NetIncomingMessageType.UnconnectedData, from, null, reader.GetRemainingBytes()));
            listener.NetworkErrorEvent += (at, error) =>
                Enqueue(new NetIncomingMessage(NetIncomingMessageType.WarningMessage, at, null, Reason("Socket error " + error + " at " + at)));

            var nat = new EventBasedNatPunchListener();
            nat.NatIntroductionSuccess += (at, type, token) =>
                Enqueue(new NetIncomingMessage(NetIncomingMessageType.NatIntroductionSuccess, at, null, Reason(token)));

            m_Manager = new NetManager(listener)
            {
                ChannelsCount = k_HailChannel + 1,
                UnconnectedMessagesEnabled = true,
                NatPunchEnabled = true,
                IPv6Enabled = false
            };
            m_Manager.NatPunchModule.Init(nat);
        }

        /// <summary>
        /// Binds the socket; does nothing while the peer is running.
        /// </summary>
        public void Start()
        {
            if (!m_Manager.IsRunning)
            {
                m_Manager.Start(Configuration.Port);
            }
        }

        /// <summary>
        /// Disconnects every connection with the given reason and closes the socket.
        /// </summary>
        public void Shutdown(string bye)
        {
            m_Manager.DisconnectAll(Reason(bye));
            m_Manager.Stop();
            m_Connections.Clear();
            m_Messages.Clear();
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        /// <summary>
        /// Returns null when nothing is waiting.
        /// </summary>
        public NetIncomingMessage ReadMessage()
        {
            if (m_Manager.IsRunning)
            {
                m_Manager.PollEvents();
                m_Manager.NatPunchModule.PollEvents();
            }
            return m_Messages.Count > 0 ? m_Messages.Dequeue() : null;
        }

        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
        {
            if (recipient.m_Peer != null)
            {
                recipient.m_Peer.Send(msg.ToArray(), (byte)sequenceChannel, ToDeliveryMethod(method));
            }
        }

        public void SendUnconnectedMessage(NetOutgoingMessage msg, IPEndPoint recipient)
        {
            m_Manager.SendUnconnectedMessage(msg.ToArray(), recipient);
        }

        /// <summary>
        /// Asks a server to connect; the hail goes with the request for the server to approve.
        /// The connection's StatusChanged message tells how it went.
        /// </summary>
        public NetConnection Connect(IPEndPoint remote, NetOutgoingMessage hail)
        {
            var data = CreateMessage();
            data.Write(Configuration.AppIdentifier);
            data.Write(UniqueIdentifier);
            data.Write(hail.ToArray());
            var connection = new NetConnection(this, remote, null);
            connection.m_Peer = m_Manager.Connect(remote, data.ToArray());
            connection.m_Peer.Tag = connection;
            m_Connections.Add(connection);
            return connection;
        }

        /// <summary>
        /// Sends each side the other's endpoints; both punch through and then read a
        /// NatIntroductionSuccess message from the other's endpoint.
        /// </summary>
        public void Introduce(IPEndPoint hostInternal, IPEndPoint hostExternal, IPEndPoint clientInternal, IPEndPoint clientExternal, string token)
        {
            m_Manager.NatPunchModule.NatIntroduce(hostInternal, hostExternal, clientInternal, clientExternal, token);
        }

        internal void Accepted(NetConnection connection, LiteNetLib.NetPeer peer)
        {
            connection.m_Peer = peer;
            peer.Tag = connection;
            m_Connections.Add(connection);
            SetStatus(connection, NetConnectionStatus.Connected, "Approved");
        }

        internal static byte[] Reason(string reason)
        {
            var msg = new NetOutgoingMessage();
            msg.Write(reason);
            return msg.ToArray();
        }

        static DeliveryMethod ToDeliveryMethod(NetDeliveryMethod method)
        {
            switch (method)
            {
                case NetDeliveryMethod.Unreliable: return DeliveryMethod.Unreliable;
                case NetDeliveryMethod.UnreliableSequenced: return DeliveryMethod.Sequenced;
                case NetDeliveryMethod.ReliableUnordered: return DeliveryMethod.ReliableUnordered;
                case NetDeliveryMethod.ReliableSequenced: return DeliveryMethod.ReliableSequenced;
                default: return DeliveryMethod.ReliableOrdered;
            }
        }

        void Enqueue(NetIncomingMessage msg)
        {
            if (Configuration.IsMessageTypeEnabled(msg.MessageType))
            {
                m_Messages.Enqueue(msg);
            }
        }

        void SetStatus(NetConnection connection, NetConnectionStatus status, string reason)
        {
            connection.Status = status;
            var data = new NetOutgoingMessage();
            data.Write((byte)status);
            data.Write(reason);
            Enqueue(new NetIncomingMessage(NetIncomingMessageType.StatusChanged, connection.RemoteEndPoint, connection, data.ToArray()));
        }

        void OnConnectionRequest(ConnectionRequest request)
        {
            // Only a server takes connections, and only from peers with its app identifier.
            var data = new NetIncomingMessage(NetIncomingMessageType.ConnectionApproval, request.RemoteEndPoint, null, request.Data.GetRemainingBytes());
            if (!(this is NetServer) || data.ReadString() != Configuration.AppIdentifier || ConnectionsCount >= Configuration.MaximumConnections)
            {
                request.Reject(Reason("Connection refused"));
                return;
            }

            var connection = new NetConnection(this, request.RemoteEndPoint, request) { RemoteUniqueIdentifier = data.ReadInt64() };
            if (Configuration.IsMessageTypeEnabled(NetIncomingMessageType.ConnectionApproval))
            {
                Enqueue(new NetIncomingMessage(NetIncomingMessageType.ConnectionApproval, request.RemoteEndPoint, connection, data.ReadRemainingBytes()));
            }
            else
            {
                connection.Approve(null);
            }
        }

        void OnReceive(LiteNetLib.NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod method)
        {
            var connection = peer.Tag as NetConnection;
            if (connection == null)
            {
                return;
            }

            var msg = new NetIncomingMessage(NetIncomingMessageType.Data, connection.RemoteEndPoint, connection, reader.GetRemainingBytes());
            if (channel == k_HailChannel)
            {
                connection.RemoteUniqueIdentifier = msg.ReadInt64();
                connection.RemoteHailMessage = new NetIncomingMessage(NetIncomingMessageType.Data, connection.RemoteEndPoint, connection, msg.ReadRemainingBytes());
                SetStatus(connection, NetConnectionStatus.Connected, "Connected");
                connection.m_Pending.ForEach(Enqueue);
                connection.m_Pending.Clear();
            }
            else if (connection.Status == NetConnectionStatus.Connected)
            {
                Enqueue(msg);
            }
            else
            {
                connection.m_Pending.Add(msg);
            }
        }

        void OnPeerDisconnected(LiteNetLib.NetPeer peer, DisconnectInfo info)
        {
            var connection = peer.Tag as NetConnection;
            if (connection == null || !m_Connections.Remove(connection))
            {
                return;
            }

            // A reason the remote side gave travels as a string; otherwise LiteNetLib's own is used.
            var reason = info.AdditionalData.AvailableBytes > 0
                ? new NetIncomingMessage(NetIncomingMessageType.Data, null, null, info.AdditionalData.GetRemainingBytes()).ReadString()
                : info.Reason.ToString();
            SetStatus(connection, NetConnectionStatus.Disconnected, reason);
        }
    }
}
