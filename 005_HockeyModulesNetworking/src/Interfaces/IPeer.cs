/*
 * Lifecycle and dispatch contract shared by clients and servers. HandleMessages processes incoming
 * traffic and routes it to handlers registered per DTO type.
 */
using System;

namespace HockeyModules.Networking.Interfaces
{
    public interface IPeer
    {
        void Start();
        void Stop();
        
        int Port { get; }
        long Id { get; }
       
        void HandleMessages();
        void RegisterDtoHandler(Type dtoType, IncomingDataHandler handler);

        event Action<IMessage> OnDisconnected;
    }
}
