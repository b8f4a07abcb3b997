/*
 * Decides whether to accept a connection from its authentication request and returns the reply.
 */
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Networking.Lidgren
{
    public delegate bool ConnectionApprovalDelegate(IConnection from, ISerializable authRequest, out ISerializable response);  
}
