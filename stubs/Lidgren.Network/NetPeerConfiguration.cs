// Stand-in replacement for the Lidgren networking library (Lidgren.Network): a peer's settings.
using System.Collections.Generic;

namespace Lidgren.Network
{
    public class NetPeerConfiguration
    {
        // The types a peer hands out unless told otherwise; the rest must be enabled.
        readonly HashSet<NetIncomingMessageType> m_Enabled = new HashSet<NetIncomingMessageType>
        {
            NetIncomingMessageType.StatusChanged, NetIncomingMessageType.Data,
            NetIncomingMessageType.DebugMessage, NetIncomingMessageType.WarningMessage, NetIncomingMessageType.ErrorMessage
        };

        /// <summary>
        /// Peers connect only when both sides use the same identifier.
        /// </summary>
        public string AppIdentifier { get; private set; }

        /// <summary>
        /// The UDP port to bind; 0 takes any free one.
        /// </summary>
        public int Port { get; set; }

        public int MaximumConnections { get; set; }

        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier;
            MaximumConnections = 32;
        }

        /// <summary>
        /// Without ConnectionApproval enabled, a server approves every connection by itself.
        /// </summary>
        public void EnableMessageType(NetIncomingMessageType type)
        {
            m_Enabled.Add(type);
        }

        public bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            return m_Enabled.Contains(type);
        }
    }
}
