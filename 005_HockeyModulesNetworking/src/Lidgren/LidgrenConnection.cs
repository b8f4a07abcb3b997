using System.Text;
using HockeyModules.Networking.Interfaces;
using Lidgren.Network;

namespace HockeyModules.Networking.Lidgren
{
    public class LidgrenConnection : IConnection
    {
        internal readonly NetConnection m_Connection;

        internal LidgrenConnection(NetConnection connection)
        {
            m_Connection = connection;
        }

        /// <summary>
        /// The remote peer's unique identifier; the key LidgrenServer.Kick takes.
        /// </summary>
        public long Id { get { return m_Connection.RemoteUniqueIdentifier; } }

        /// <summary>
        /// The remote address without the port.
        /// </summary>
        public string Ip { get { return m_Connection.RemoteEndPoint.Address.ToString(); } }
    }

    /// <summary>
    /// What OnDisconnected hands on: the connection that dropped and the reason as UTF-8.
    /// </summary>
    public class LidgrenMessage : IMessage
    {
        readonly string m_Description;

        internal LidgrenMessage(NetConnection connection, string description)
        {
            Connection = new LidgrenConnection(connection);
            Data = Encoding.UTF8.GetBytes(description);
            m_Description = description;
        }

        public IConnection Connection { get; private set; }
        public byte[] Data { get; private set; }

        public string Description()
        {
            return m_Description;
        }
    }
}
