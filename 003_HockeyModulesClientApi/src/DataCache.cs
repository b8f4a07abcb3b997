/*
 * Holds the client-side copy of players, their local gamepad inputs, goal and hit history, and the
 * latest game view and model. The client API and handlers fill it in. Player changes go through
 * internal methods that update the dictionary and then raise the matching join or leave event.
 * Scores are computed on demand from the goal list.
 */
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HockeyModules.ClientApi
{
    public class DataCache
    {
        internal GameViewModel m_GameViewModel = null;
        internal GameModel m_GameModel = null;

        public GameViewModel GameState { get { return m_GameViewModel; } }

        #region Players

        public Dictionary<int, Player> Players { get { return m_Players; } }
        public Dictionary<int, IGamePad> Inputs { get { return m_Inputs; } }
        /// <summary>
        /// Keyed by player id; ClientApi adds entries on JoinGame, removes them on LeaveGame and
        /// turns them into input DTOs on each send tick.
        /// </summary>
        internal Dictionary<int, IGamePad> m_Inputs = new Dictionary<int, IGamePad>();

        private Dictionary<int, Player> m_Players = new Dictionary<int, Player>();


        internal event Action<Player> OnPlayerLeft;
        internal event Action<Player> OnPlayerJoined;

        internal event Action<Player> OnPlayerJoinedGame;
        internal event Action<Player> OnPlayerLeftGame;
     
        

        internal void AddPlayer(Player player)
        {
            // Indexer assignment overwrites an existing id instead of throwing, and OnPlayerJoined
            // is raised either way.
            m_Players[player.Id] = player;

            if (OnPlayerJoined != null) OnPlayerJoined(player);
        }
        
        internal void RemovePlayer(int id)
        {
            // Reading first keeps the player for the event after removal; an unknown id throws
            // KeyNotFoundException here before anything changes.
            var lostPlayer = m_Players[id];
            m_Players.Remove(id);
            if (OnPlayerLeft != null) OnPlayerLeft(lostPlayer);
        }

        internal void ChangePlayerTeam(int id, EPlayerTeam team, int colorId)
        {
            m_Players[id].Team = team;
            m_Players[id].ColorId = colorId;
            // Spectator means leaving play and any other team means joining; the event fires after
            // the team and color are stored.
            if(team == EPlayerTeam.Spectator) OnPlayerLeftGame?.Invoke(m_Players[id]);
            else OnPlayerJoinedGame?.Invoke(m_Players[id]);
        }
        #endregion

        #region GameEvents

        public List<GoalEvent> Goals { get { return m_Goals; } }
        public List<HitEvent> Hits { get { return m_Hits; } }

        internal List<GoalEvent> m_Goals = new List<GoalEvent>();
        internal List<HitEvent> m_Hits = new List<HitEvent>();

        public int HomeScore
        {
            get
            {
                // Counts goals by the scorer's team: with goals by Home, Home and Away, HomeScore
                // is 2 and AwayScore is 1.
                return m_Goals.Where(x => x.Scorer.Team == ETeam.Home).Count();
            }
        }

        public int AwayScore
        {
            get
            {
                return m_Goals.Where(x => x.Scorer.Team == ETeam.Away).Count();
            }
        }
        
       internal void Reset()
        {
            m_Goals.Clear();
            // The old list is cleared before it is replaced, so a list obtained earlier through
            // Goals or Hits ends up empty and receives no new events.
            m_Goals = new List<GoalEvent>();

            m_Hits.Clear();
            m_Hits = new List<HitEvent>();
        }

        #endregion

        #region GameModel

        /// <summary>
        /// These read m_GameModel directly and throw NullReferenceException while it is still null.
        /// </summary>
        public Dictionary<ETeam, Team> Teams { get { return m_GameModel.Teams; } }
        public Dictionary<ETeam, List<HockeyPlayer>> HockeyPlayers { get { return m_GameModel.Players; } }

        public bool AIEnabled { get { return m_GameModel.AIEnabled; } }

        #endregion
    }
}
