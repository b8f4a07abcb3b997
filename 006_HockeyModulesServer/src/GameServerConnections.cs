using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Server
{
    public partial class GameServer
    {
        /// <summary>
        /// Approves every connection but one from a banned address. Code 1 is the only code the
        /// client takes as success.
        /// </summary>
        bool InitializeNewConnection(IConnection from, ISerializable authRequest, out ISerializable response)
        {
            var approved = !m_BannedIps.Contains(from.Ip);
            response = new AuthResponse() { Code = approved ? 1 : 0 };
            return approved;
        }
    }
}
