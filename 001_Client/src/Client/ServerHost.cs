/*
 * Holds one host entry built from a master-server reply, with its creation time in UTC recorded as
 * LastRegistered.
 */
using Game;
using HockeyModules.DataModel;
using System.Net;

namespace Client
{
    public class ServerHost
    {
        public readonly string Name;
        public readonly int PlayerCount;
        public readonly int MaxPlayers;
        public readonly int Spectators;
        public readonly IPEndPoint InternalEndpoint;
        public readonly IPEndPoint ExternalEndpoint;
        public readonly System.DateTime LastRegistered;

        public ServerHost(string name, IPEndPoint internalEndpoint, IPEndPoint externalEndpoint, int playerCount)
        {
            this.Name = name;
            this.InternalEndpoint = internalEndpoint;
            this.ExternalEndpoint = externalEndpoint;
            // Stamped on the client when the reply is parsed, not taken from the reply.
            this.LastRegistered = System.DateTime.UtcNow;
            this.PlayerCount = playerCount;
        }
    }
}
