/*
 * Relays each emote a client sends to all connections. The constructor registers for EmoteDto, and
 * Process wraps the received DTO in an Emote packet and sends it reliably but unordered on the
 * chat channel.
 */
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;

namespace HockeyModules.Server
{
    public class EmoteRouter : IncomingDataHandler
    {
        IServer m_Server;

        public EmoteRouter(IServer server)
        {
            m_Server = server;
            server.RegisterDtoHandler(typeof(EmoteDto), this);
        }

        protected override void Process(IncomingData dto)
        {
            var emote = (EmoteDto)dto.Data;

            m_Server.SendAll(new Packet(EPacketType.Emote, emote).Serialize(), null, EDeliveryMethod.ReliableUnordered, (int)EMessageChannel.Chat);
        }
    }
}
