/*
 * Forwards game events to connected clients. The constructor subscribes to the goal, hit, reset
 * and faceoff events of the given GameEvents. Each handler converts its data to a DTO, wraps it in
 * a packet of the matching type, and sends it to all connections reliably and in order on the
 * game-events channel.
 */
using Game;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;


namespace HockeyModules.Server
{
    public class GameEventManager
    {
        IServer m_Server;

        public GameEventManager(IServer server, GameEvents events)
        {
            m_Server = server;
            // Nothing in this class unsubscribes, so these handlers stay attached for as long as
            // the events object keeps them.
            events.OnGoalScored += SendGoalEvent;
            events.OnHit += SendHitEvent;
            events.OnReset += SendResetEvent;
            events.OnFaceoff += SendFaceoffEvent;
        }

        void SendGoalEvent(Goal goal)
        {
            var dto = goal.ToDto();
            var packet = new Packet(EPacketType.GoalEvent, dto);
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.GameEvents);
            Logger.Trace("Goal Event: Scored by {0}, Assists: {1}, {2}", dto.Scorer, dto.Assist1, dto.Assist2);
        }

        void SendHitEvent(Hit hit)
        {
            var dto = hit.ToDto();
            var packet = new Packet(EPacketType.HitEvent, dto);
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.GameEvents);
        }

        void SendResetEvent()
        {
            var dto = new ResetDto();
            var packet = new Packet(EPacketType.ResetEvent, dto);
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.GameEvents);
        }

        void SendFaceoffEvent()
        {
            // The faceoff packet carries only its type plus the default value of FaceoffDto.
            var dto = default(FaceoffDto);
            var packet = new Packet(EPacketType.FaceoffEvent, dto);
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.GameEvents);
        }
    }
}
