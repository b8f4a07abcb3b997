/*
 * Server side of a peer. It sends to one connection or broadcasts to all of them, and it registers
 * or deregisters itself with a master server. The channel is passed here as a plain int.
 */
using System.Net;

namespace HockeyModules.Networking.Interfaces
{
    public interface IServer : IPeer
    {
        int MaxConnections { get; }
        int ConnectionCount { get; }
        /// <summary>
        /// Broadcasts to every connection other than the one given as except.
        /// </summary>
        void SendAll(byte[] message, IConnection except, EDeliveryMethod method, int channel);
        void Send(IConnection connection, byte[] message, EDeliveryMethod method, int channel);
        void RegisterWithMasterServer(IPEndPoint serverEndpoint, IPEndPoint masterServerEndpoint, string serverName, int playerCount, bool listServer);
        void DeregisterWithMasterServer(IPEndPoint masterServerEndpoint);
    }
}
