// Stand-in replacement for the Lidgren networking library (Lidgren.Network): the peer that connects
// to one server.
namespace Lidgren.Network
{
    public class NetClient : NetPeer
    {
        public NetClient(NetPeerConfiguration config) : base(config)
        {
        }

        /// <summary>
        /// The connection to the server once connected, else null.
        /// </summary>
        public NetConnection ServerConnection
        {
            get { return Connections.Count > 0 ? Connections[0] : null; }
        }

        public NetConnectionStatus ConnectionStatus
        {
            get { return ServerConnection == null ? NetConnectionStatus.Disconnected : ServerConnection.Status; }
        }

        public void Disconnect(string bye)
        {
            if (ServerConnection != null)
            {
                ServerConnection.Disconnect(bye);
            }
        }

        /// <summary>
        /// Sends to the server; nothing is sent while not connected.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method, int sequenceChannel)
        {
            if (ServerConnection != null)
            {
                SendMessage(msg, ServerConnection, method, sequenceChannel);
            }
        }
    }
}
