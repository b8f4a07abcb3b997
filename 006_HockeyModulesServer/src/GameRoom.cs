/*
 * Tracks the players connected to a room and moves them in and out of the running game. GameRoom
 * keys players by id. JoinRoom and LeaveRoom add and remove entries, while JoinGame and LeaveGame
 * pass a room player's id and gamepad to the shared GameController. A player must be in the room
 * before joining the game, and leaving the room removes the player from the game first. Tick only
 * advances the controller.
 */
using Game;
using HockeyModules.DataModel;
using System.Collections.Generic;

namespace HockeyModules.Server
{
    /// <summary>
    /// Player entity that is persisted in server memory.
    /// </summary>
    class GamePlayer
    {
        public readonly int Id;
        public readonly string Name;
        public readonly IGamePad Input;
        /// <summary>
        /// ConnectionId links the player to its network connection; GameServer uses it to kick or
        /// ban.
        /// </summary>
        public readonly long ConnectionId;

        public GamePlayer(int id, string name, IGamePad input, long connectionId) 
        {
            Id = id;
            Name = name;
            Input = input;
            ConnectionId = connectionId;
        }
    }

    /// <summary>
    /// Class for managing the Room of players.
    /// </summary>
    public class GameRoom
    {
        public GameRoom(Configuration config)
        {
            GameController = new GameController(config);
        }

        Dictionary<int, GamePlayer> m_Players = new Dictionary<int, GamePlayer>();
        internal GameController GameController;
        internal Dictionary<int, GamePlayer> Players { get { return m_Players; } }

        public void JoinRoom(int id, string name, IGamePad input, long connectionId)
        {
            // A second join with the same id throws RoomException and leaves the existing entry
            // unchanged.
            if( !m_Players.ContainsKey(id) )
            {
                var player = new GamePlayer(id, name, input, connectionId);
                m_Players.Add(player.Id, player);
                Logger.Trace("{0} - {1} joined the room.", id, name);
            }
            else
                throw new RoomException("Player with id {0} already exists.", id);
        }

        public void LeaveRoom(int id)
        {
            //If the player is in an active game, remove him
            if( GameController.Players.ContainsKey(id) )
            {
                // The player leaves the game before the room because LeaveGame looks the id up in
                // the room; in the opposite order it would throw LeaveGameException.
                LeaveGame(id);
            }

            // The id must be in the room, since the indexer throws KeyNotFoundException otherwise.
            Logger.Trace("{0} - {1} left the room.", id, m_Players[id].Name);
            if (!m_Players.Remove(id))
            {
                Logger.Error("{0} - {1} failed to leave the room.", id, m_Players[id].Name);
            }
        }

        /// <summary>
        /// Adds the player to the current game.
        /// Returns the number of the default hockey player that was selected.
        /// </summary>
        public int JoinGame(int id, bool autoAim, ETeam team)
        {
            GamePlayer player;
            int playerNumber = -1;
            if( m_Players.TryGetValue(id, out player) )
            {
                // The number returned is the hockey player the controller assigned, and it is
                // passed back to the caller.
                playerNumber = GameController.AddPlayer(id, player.Input, autoAim, team);
                Logger.Trace("{0} - {1} joined the game.", id, player.Name);
            }
            else
                throw new JoinGameException("Could not find player with id {0}", id);

            return playerNumber;
        }

        public void LeaveGame(int id)
        {
            GamePlayer player;
            if( m_Players.TryGetValue(id, out player) )
            {
                // RemovePlayer is called for any room player, whether or not that player is
                // currently in the game.
                GameController.RemovePlayer(id);
                Logger.Trace("{0} - {1} left game", id, player.Name);
            }
            else
                throw new LeaveGameException("Could not find player with id {0}", id);

        }

        public void Tick()
        {
            GameController.Tick();
        }
    }
}
