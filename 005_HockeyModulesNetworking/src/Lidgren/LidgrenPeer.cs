using System;
using System.Collections.Generic;
using HockeyModules.Networking.Interfaces;
using Lidgren.Network;

namespace HockeyModules.Networking.Lidgren
{
    /// <summary>
    /// What LidgrenServer and LidgrenClient share: HandleMessages reads the peer, decodes each
    /// Packet and queues its DTO on the handler registered for the DTO's type.
    /// </summary>
    public abstract class LidgrenPeer : IPeer
    {
        protected readonly NetPeer m_Peer;
        readonly Dictionary<Type, IncomingDataHandler> m_Handlers = new Dictionary<Type, IncomingDataHandler>();

        public event Action<IMessage> OnDisconnected;

        protected LidgrenPeer(NetPeer peer)
        {
            m_Peer = peer;
        }

        public int Port { get { return m_Peer.Port; } }

        /// <summary>
        /// The peer's unique identifier: a server's host id, a connection's Id on the other side.
        /// </summary>
        public long Id { get { return m_Peer.UniqueIdentifier; } }

        /// <summary>
        /// Safe to call while running.
        /// </summary>
        public void Start()
        {
            m_Peer.Start();
        }

        public void Stop()
        {
            m_Peer.Shutdown("Shutting down");
        }

        /// <summary>
        /// Replaces any handler registered for the type before.
        /// </summary>
        public void RegisterDtoHandler(Type dtoType, IncomingDataHandler handler)
        {
            m_Handlers[dtoType] = handler;
        }

        public void HandleMessages()
        {
            NetIncomingMessage msg;
            while ((msg = m_Peer.ReadMessage()) != null)
            {
                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.ConnectionApproval:
                        Approve(msg);
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        if ((NetConnectionStatus)msg.ReadByte() == NetConnectionStatus.Disconnected && OnDisconnected != null)
                        {
                            OnDisconnected(new LidgrenMessage(msg.SenderConnection, msg.ReadString()));
                        }
                        break;
                    case NetIncomingMessageType.Data:
                        Dispatch(msg);
                        break;
                    case NetIncomingMessageType.WarningMessage:
                    case NetIncomingMessageType.ErrorMessage:
                        Logger.Error(msg.ReadString());
                        break;
                }
            }
        }

        /// <summary>
        /// Only a server enables approval messages.
        /// </summary>
        protected virtual void Approve(NetIncomingMessage msg)
        {
        }

        protected NetOutgoingMessage CreateMessage(byte[] data)
        {
            var msg = m_Peer.CreateMessage();
            msg.Write(data);
            return msg;
        }

        /// <summary>
        /// Both enums list the same five methods in the same order.
        /// </summary>
        protected static NetDeliveryMethod ToNetDeliveryMethod(EDeliveryMethod method)
        {
            return (NetDeliveryMethod)method;
        }

        void Dispatch(NetIncomingMessage msg)
        {
            Packet packet;
            try
            {
                packet = Packet.Deserialize(msg.Data);
            }
            catch (Exception e)
            {
                Logger.Error("Dropped a malformed packet from {0}: {1}", msg.SenderEndPoint, e.Message);
                return;
            }

            IncomingDataHandler handler;
            if (m_Handlers.TryGetValue(packet.Data.GetType(), out handler))
            {
                handler.Enqueue(new IncomingData { Data = packet.Data, Sender = new LidgrenConnection(msg.SenderConnection) });
            }
        }
    }
}
