// Stand-in replacement for the Lidgren networking library (Lidgren.Network): a message being written.
using System.IO;
using System.Net;

namespace Lidgren.Network
{
    /// <summary>
    /// Little-endian values; a string is its UTF-8 byte count (7-bit encoded) then the bytes; an
    /// endpoint is the address length as a byte, the address bytes, then the port as UInt16.
    /// </summary>
    public class NetOutgoingMessage
    {
        readonly MemoryStream m_Stream = new MemoryStream();
        readonly BinaryWriter m_Writer;

        internal NetOutgoingMessage()
        {
            m_Writer = new BinaryWriter(m_Stream);
        }

        public void Write(byte value) { m_Writer.Write(value); }
        public void Write(byte[] value) { m_Writer.Write(value); }
        public void Write(bool value) { m_Writer.Write(value); }
        public void Write(int value) { m_Writer.Write(value); }
        public void Write(long value) { m_Writer.Write(value); }
        public void Write(string value) { m_Writer.Write(value ?? string.Empty); }

        public void Write(IPEndPoint value)
        {
            var address = value.Address.GetAddressBytes();
            m_Writer.Write((byte)address.Length);
            m_Writer.Write(address);
            m_Writer.Write((ushort)value.Port);
        }

        internal byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Stream.ToArray();
        }
    }
}
