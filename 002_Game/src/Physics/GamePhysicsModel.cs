/*
 * Bundles one game's physics objects: each team's skater list keyed by team, the puck, both nets
 * and both goalies. All of them are set once in the constructor.
 */
using HockeyModules.DataModel;
using System.Collections.Generic;

namespace Game.Physics
{
    public class GamePhysicsModel
    {
        public readonly Dictionary<ETeam, List<HockeyPlayerPhysics>> HockeyPlayers;
        public readonly PuckPhysics Puck;
        public readonly NetPhysics AwayNet;
        public readonly NetPhysics HomeNet;
        public readonly GoaliePhysics HomeGoalie;
        public readonly GoaliePhysics AwayGoalie;

        /// <summary>
        /// The constructor adds both the Home and Away keys, so these lookups succeed as long as no
        /// entry is later removed from the public dictionary.
        /// </summary>
        public List<HockeyPlayerPhysics> HomeTeam { get { return HockeyPlayers[ETeam.Home]; } }
        public List<HockeyPlayerPhysics> AwayTeam { get { return HockeyPlayers[ETeam.Away]; } }

        public GamePhysicsModel(List<HockeyPlayerPhysics> homeTeam, List<HockeyPlayerPhysics> awayTeam, PuckPhysics puck, NetPhysics homeNet, NetPhysics awayNet, GoaliePhysics homeGoalie, GoaliePhysics awayGoalie)
        {
            // Stores the caller's list objects rather than copies, so later changes to those lists
            // show through HomeTeam and AwayTeam.
            HockeyPlayers = new Dictionary<ETeam, List<HockeyPlayerPhysics>>();
            HockeyPlayers.Add(ETeam.Home, homeTeam);
            HockeyPlayers.Add(ETeam.Away, awayTeam);
            Puck = puck;
            HomeNet = homeNet;
            AwayNet = awayNet;
            HomeGoalie = homeGoalie;
            AwayGoalie = awayGoalie;
        }
    }
}
