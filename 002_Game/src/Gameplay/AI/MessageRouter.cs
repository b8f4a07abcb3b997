/*
 * Forwards AI messages to the TeamAI of a team. The most recently constructed router becomes the
 * static Instance that senders use.
 */
using System.Collections.Generic;
using HockeyModules.DataModel;

namespace Game.Gameplay.AI
{
    class MessageRouter
    {
        public enum EMessageType
        {
            ReceivePass,
            RequestPass
        }

        public MessageRouter ( TeamAI home, TeamAI away )
        {
            Instance = this;
            m_TeamAIs[ETeam.Home] = home;
            m_TeamAIs[ETeam.Away] = away;
        }

        public void SendMessage ( ETeam team, EMessageType msgType, int playerId, params object[] data )
        {
            // Only Home and Away are registered, so any other team value throws on lookup.
            m_TeamAIs[team].ReceiveMessage(msgType, playerId, data);
        }

        public static MessageRouter Instance = null;

        private Dictionary<ETeam, TeamAI> m_TeamAIs = new Dictionary<ETeam, TeamAI>();
    }
}
