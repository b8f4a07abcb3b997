/*
 * Hosts the game over a Lidgren NetServer. It listens on the given port, screens each joining
 * client through the approval delegate, sends to one connection or to all of them, kicks by remote
 * id, and reports itself to a master server with unconnected messages. Approval runs inside the
 * base class's HandleMessages, so joining clients wait until the owner polls it.
 */
using System;
using System.Net;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using Lidgren.Network;

namespace HockeyModules.Networking.Lidgren
{
    /// <summary>
    /// The game server's peer. A client's hail is its AuthRequest; the approval delegate decides,
    /// and the response it gives travels back as the approving hail.
    /// </summary>
    public class LidgrenServer : LidgrenPeer, IServer
    {
        readonly NetServer m_Server;
        readonly ConnectionApprovalDelegate m_Approve;

        public LidgrenServer(int port, ConnectionApprovalDelegate approve) : base(new NetServer(new NetPeerConfiguration("game")))
        {
            m_Server = (NetServer)m_Peer;
            // Set before Start, since Lidgren locks the configuration once the peer starts.
            m_Server.Configuration.Port = port;
            // Without this message type, Lidgren approves joins on its own and Approve is never
            // reached.
            m_Server.Configuration.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
            m_Approve = approve;
        }

        public int MaxConnections { get { return m_Server.Configuration.MaximumConnections; } }
        public int ConnectionCount { get { return m_Server.ConnectionsCount; } }

        public void SendAll(byte[] message, IConnection except, EDeliveryMethod method, int channel)
        {
            // A null except reaches every connection; otherwise its NetConnection is skipped.
            var skip = except == null ? null : ((LidgrenConnection)except).m_Connection;
            m_Server.SendToAll(CreateMessage(message), skip, ToNetDeliveryMethod(method), channel);
        }

        public void Send(IConnection connection, byte[] message, EDeliveryMethod method, int channel)
        {
            m_Server.SendMessage(CreateMessage(message), ((LidgrenConnection)connection).m_Connection, ToNetDeliveryMethod(method), channel);
        }

        /// <summary>
        /// Disconnects the connection with that Id and returns its address (no port), or null when
        /// none has it.
        /// </summary>
        public string Kick(long connectionId, string reason)
        {
            var connection = m_Server.Connections.Find(x => x.RemoteUniqueIdentifier == connectionId);
            if (connection == null)
            {
                return null;
            }
            connection.Disconnect(reason);
            return connection.RemoteEndPoint.Address.ToString();
        }

        /// <summary>
        /// The master server takes the sender's endpoint as the host's external one.
        /// </summary>
        public void RegisterWithMasterServer(IPEndPoint serverEndpoint, IPEndPoint masterServerEndpoint, string serverName, int playerCount, bool listServer)
        {
            var msg = m_Server.CreateMessage();
            // The register message is the type byte, this peer's Id, the name, the internal
            // endpoint, the player count and the list flag, in that order.
            msg.Write((byte)MasterServerMessageType.RegisterHost);
            msg.Write(Id);
            msg.Write(serverName);
            msg.Write(serverEndpoint);
            msg.Write(playerCount);
            msg.Write(listServer);
            m_Server.SendUnconnectedMessage(msg, masterServerEndpoint);
        }

        public void DeregisterWithMasterServer(IPEndPoint masterServerEndpoint)
        {
            var msg = m_Server.CreateMessage();
            // Carries only the type byte and the same Id that RegisterWithMasterServer sends.
            msg.Write((byte)MasterServerMessageType.DeregisterHost);
            msg.Write(Id);
            m_Server.SendUnconnectedMessage(msg, masterServerEndpoint);
        }

        protected override void Approve(NetIncomingMessage msg)
        {
            var request = new AuthRequest();
            try
            {
                // A hail that doesn't parse as an AuthRequest is denied before the delegate is
                // asked.
                request.Deserialize(msg.Data);
            }
            catch (Exception e)
            {
                Logger.Error("Malformed connection request from {0}: {1}", msg.SenderEndPoint, e.Message);
                msg.SenderConnection.Deny("Malformed request");
                return;
            }

            ISerializable response;
            // On approval the delegate's response is serialized without a check, so it must be
            // set; the client deserializes it as its AuthResponse.
            if (m_Approve(new LidgrenConnection(msg.SenderConnection), request, out response))
            {
                msg.SenderConnection.Approve(CreateMessage(response.Serialize()));
            }
            else
            {
                // The refused client's Connect then sees a status other than InitiatedConnect
                // without reaching Connected, and it reports a Code 0 response.
                msg.SenderConnection.Deny("Connection refused");
            }
        }
    }
}
