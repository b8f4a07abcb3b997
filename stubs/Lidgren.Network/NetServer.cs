// Stand-in replacement for the Lidgren networking library (Lidgren.Network): the peer that takes
// connections.
namespace Lidgren.Network
{
    public class NetServer : NetPeer
    {
        public NetServer(NetPeerConfiguration config) : base(config)
        {
        }

        /// <summary>
        /// Sends to every connected connection but except (which may be null).
        /// </summary>
        public void SendToAll(NetOutgoingMessage msg, NetConnection except, NetDeliveryMethod method, int sequenceChannel)
        {
            foreach (var connection in Connections)
            {
                if (connection != except)
                {
                    SendMessage(msg, connection, method, sequenceChannel);
                }
            }
        }
    }
}
