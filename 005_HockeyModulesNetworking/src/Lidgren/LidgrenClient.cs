using System;
using System.Collections;
using System.Net;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using Lidgren.Network;

namespace HockeyModules.Networking.Lidgren
{
    /// <summary>
    /// The client's peer. Connect and RequestNatIntroduction read the peer themselves, a frame at a
    /// time, and call their callback in every case: on failure or after k_Timeout too.
    /// </summary>
    public class LidgrenClient : LidgrenPeer, IClient
    {
        static readonly TimeSpan k_Timeout = TimeSpan.FromSeconds(10);

        readonly NetClient m_Client;

        public LidgrenClient(string appIdentifier) : base(new NetClient(new NetPeerConfiguration(appIdentifier)))
        {
            m_Client = (NetClient)m_Peer;
            m_Client.Configuration.EnableMessageType(NetIncomingMessageType.UnconnectedData);
            m_Client.Configuration.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        }

        public bool Connected
        {
            get { return m_Client.ConnectionStatus == NetConnectionStatus.Connected; }
        }

        /// <summary>
        /// The response is the server's AuthResponse, or one with Code 0 when the server refused,
        /// nothing answered in time, or the address has port 0 (no introduction).
        /// </summary>
        public IEnumerator Connect(IPEndPoint serverAddress, AuthRequest request, Action<AuthResponse> response)
        {
            AuthResponse result = null;
            var connection = serverAddress.Port == 0 ? null : m_Client.Connect(serverAddress, CreateMessage(request.Serialize()));
            if (connection != null)
            {
                yield return ReadUntil(msg =>
                {
                    if (msg.MessageType != NetIncomingMessageType.StatusChanged || msg.SenderConnection != connection)
                    {
                        return false;
                    }
                    var status = (NetConnectionStatus)msg.ReadByte();
                    if (status == NetConnectionStatus.Connected)
                    {
                        result = new AuthResponse();
                        result.Deserialize(connection.RemoteHailMessage.Data);
                    }
                    return status != NetConnectionStatus.InitiatedConnect;
                });
                if (result == null)
                {
                    connection.Disconnect("Not connected");
                }
            }
            response(result ?? new AuthResponse());
        }

        /// <summary>
        /// Asks the master server to introduce this client to the host; onSuccess gets the host's
        /// endpoint, or 0.0.0.0:0 when no introduction came in time.
        /// </summary>
        public IEnumerator RequestNatIntroduction(long hostId, IPEndPoint internalAddress, IPEndPoint masterServer, Action<IPEndPoint> onSuccess)
        {
            var request = m_Client.CreateMessage();
            request.Write((byte)MasterServerMessageType.RequestIntroduction);
            request.Write(hostId);
            request.Write(internalAddress);
            m_Client.SendUnconnectedMessage(request, masterServer);

            IPEndPoint host = null;
            yield return ReadUntil(msg =>
            {
                if (msg.MessageType == NetIncomingMessageType.NatIntroductionSuccess)
                {
                    host = msg.SenderEndPoint;
                }
                return host != null;
            });
            onSuccess(host ?? new IPEndPoint(IPAddress.Any, 0));
        }

        /// <summary>
        /// Closes the connection; the peer keeps running for the next Connect.
        /// </summary>
        public void Disconnect()
        {
            m_Client.Disconnect("Disconnected");
        }

        /// <summary>
        /// Nothing is sent while not connected.
        /// </summary>
        public void SendMessage(byte[] data, EDeliveryMethod method, EMessageChannel channel)
        {
            m_Client.SendMessage(CreateMessage(data), ToNetDeliveryMethod(method), (int)channel);
        }

        /// <summary>
        /// Reads every frame until found takes a message or k_Timeout passes; the messages read
        /// are not handled otherwise.
        /// </summary>
        IEnumerator ReadUntil(Func<NetIncomingMessage, bool> found)
        {
            var deadline = DateTime.UtcNow + k_Timeout;
            while (DateTime.UtcNow < deadline)
            {
                NetIncomingMessage msg;
                while ((msg = m_Client.ReadMessage()) != null)
                {
                    if (found(msg))
                    {
                        yield break;
                    }
                }
                yield return null;
            }
        }
    }
}
