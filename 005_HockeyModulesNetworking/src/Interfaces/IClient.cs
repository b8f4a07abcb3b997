/*
 * Defines the client side of a peer. It can connect with an authentication request, request NAT
 * introduction, disconnect and send on named channels. Connect and RequestNatIntroduction return
 * IEnumerators that the caller steps through over time, and their results arrive through callbacks
 * rather than return values.
 */
using System;
using System.Collections;
using System.Net;
using HockeyModules.Networking.Dtos;

namespace HockeyModules.Networking.Interfaces
{
    public interface IClient : IPeer
    {
        bool Connected { get; }

        IEnumerator Connect(IPEndPoint serverAddress, AuthRequest request,
            Action<AuthResponse> response);

        IEnumerator RequestNatIntroduction(long hostId, IPEndPoint internalAddress, IPEndPoint masterServer,
            Action<IPEndPoint> onSuccess);
        
        void Disconnect();
        void SendMessage(byte[] data, EDeliveryMethod method, EMessageChannel channel);
    }
    public interface IConnection
    {
        long Id { get; }
        string Ip { get; }
        
    }
}
