// Stand-in replacement for the Lidgren networking library (Lidgren.Network): a received message,
// read in the layout NetOutgoingMessage writes.
using System.IO;
using System.Net;

namespace Lidgren.Network
{
    public class NetIncomingMessage
    {
        readonly BinaryReader m_Reader;

        public NetIncomingMessageType MessageType { get; private set; }
        public IPEndPoint SenderEndPoint { get; private set; }

        /// <summary>
        /// Null for unconnected messages.
        /// </summary>
        public NetConnection SenderConnection { get; private set; }

        public byte[] Data { get; private set; }
        /// <summary>
        /// Data is exactly the received bytes here, so LengthBytes is its length. In Lidgren, Data
        /// can be a larger buffer, and LengthBytes gives the message's own length.
        /// </summary>
        public int LengthBytes { get { return Data.Length; } }

        internal NetIncomingMessage(NetIncomingMessageType type, IPEndPoint sender, NetConnection connection, byte[] data)
        {
            MessageType = type;
            SenderEndPoint = sender;
            SenderConnection = connection;
            Data = data;
            m_Reader = new BinaryReader(new MemoryStream(data));
        }

        public byte ReadByte() { return m_Reader.ReadByte(); }
        public byte[] ReadBytes(int count) { return m_Reader.ReadBytes(count); }
        public bool ReadBoolean() { return m_Reader.ReadBoolean(); }
        public int ReadInt32() { return m_Reader.ReadInt32(); }
        public long ReadInt64() { return m_Reader.ReadInt64(); }
        public string ReadString() { return m_Reader.ReadString(); }

        public IPEndPoint ReadIPEndPoint()
        {
            var address = new IPAddress(m_Reader.ReadBytes(m_Reader.ReadByte()));
            return new IPEndPoint(address, m_Reader.ReadUInt16());
        }

        internal byte[] ReadRemainingBytes()
        {
            return m_Reader.ReadBytes(Data.Length - (int)m_Reader.BaseStream.Position);
        }
    }
}
