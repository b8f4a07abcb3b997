// Stand-in replacement for the Lidgren networking library (Lidgren.Network): one connection between
// two peers, over a LiteNetLib peer.
using System.Collections.Generic;
using System.Net;
using LiteNetLib;

namespace Lidgren.Network
{
    public class NetConnection
    {
        readonly NetPeer m_Owner;
        readonly ConnectionRequest m_Request;
        internal LiteNetLib.NetPeer m_Peer;

        // Data that reaches a connecting client before the server's hail waits here, so the
        // Connected status is always read first.
        internal readonly List<NetIncomingMessage> m_Pending = new List<NetIncomingMessage>();

        /// <summary>
        /// The remote peer's NetPeer.UniqueIdentifier.
        /// </summary>
        public long RemoteUniqueIdentifier { get; internal set; }
        public IPEndPoint RemoteEndPoint { get; private set; }
        public NetConnectionStatus Status { get; internal set; }

        /// <summary>
        /// The data the server approved the connection with; set on the client once connected.
        /// </summary>
        public NetIncomingMessage RemoteHailMessage { get; internal set; }

        internal NetConnection(NetPeer owner, IPEndPoint remote, ConnectionRequest request)
        {
            m_Owner = owner;
            RemoteEndPoint = remote;
            m_Request = request;
            Status = NetConnectionStatus.InitiatedConnect;
        }

        /// <summary>
        /// Accepts a connection waiting for approval and sends the hail to the client.
        /// </summary>
        public void Approve(NetOutgoingMessage hail)
        {
            var data = m_Owner.CreateMessage();
            data.Write(m_Owner.UniqueIdentifier);
            data.Write(hail == null ? new byte[0] : hail.ToArray());
            m_Owner.Accepted(this, m_Request.Accept());
            m_Peer.Send(data.ToArray(), NetPeer.k_HailChannel, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Refuses a connection waiting for approval; the client is disconnected with the reason.
        /// </summary>
        public void Deny(string reason)
        {
            m_Request.Reject(NetPeer.Reason(reason));
        }

        public void Disconnect(string reason)
        {
            if (m_Peer != null)
            {
                m_Peer.Disconnect(NetPeer.Reason(reason));
            }
        }
    }
}
