/*
 * Cached record of a connected player: a fixed id plus a mutable name, local or remote type, team
 * side and color.
 */
using System;

namespace HockeyModules.ClientApi.CacheObjects
{
    public enum EPlayerType
    {
        Local,
        Remote
    }

    public enum EPlayerTeam
    {
        Home = -1,
        Spectator = 0,
        Away = 1
    }

    public class Player
    {
        public readonly int Id;
        public string Name;
        public EPlayerType Type;
        public EPlayerTeam Team;
        /// <summary>
        /// -1 goes with the Spectator team both here and when PlayerHandler moves a player out of a
        /// game.
        /// </summary>
        public int ColorId = -1;

        public Player(int id, string name, EPlayerType type)
        {
            Id = id;
            Name = name;
            Type = type;
            Team = EPlayerTeam.Spectator;
        }
    }
}
