/*
 * Handles session requests arriving from network connections and keeps, for each connection, the
 * network gamepads of the players it has added. The constructor registers the instance as handler
 * for its request types, and Process routes each item by runtime type to a join, leave, input or
 * init step. Joins and leaves go through GameRoom; a reply then goes to the requester and, on
 * success, a notice goes to the other connections. Input collections feed the NetworkGamePad the
 * room received at join time, and a player id is accepted only if it is listed under the sender's
 * connection id.
 */
using Game;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using HockeyModules.DataModel;
using System.Collections.Generic;
using System.Linq;

namespace HockeyModules.Server
{
    class SessionManager : IncomingDataHandler
    {
        readonly IServer m_Server;
        readonly GameRoom m_Room;
        /// <summary>
        /// Maps connection id to player id to pad, so one connection can hold several players;
        /// outer entries are removed only by LeaveRoom.
        /// </summary>
        Dictionary<long, Dictionary<int, NetworkGamePad>> m_Inputs;
        /// <summary>
        /// Last issued player id, shared by all connections.
        /// </summary>
        int m_CurrentId = 0;

        public SessionManager(GameRoom room, IServer server)
        {
            m_Inputs = new Dictionary<long, Dictionary<int, NetworkGamePad>>();

            m_Room = room;
            m_Server = server;

            m_Server.RegisterDtoHandler(typeof(JoinRoomRequest), this);
            m_Server.RegisterDtoHandler(typeof(JoinGameRequest), this);
            m_Server.RegisterDtoHandler(typeof(LeaveGameRequest), this);
            m_Server.RegisterDtoHandler(typeof(PlayerLeftGameDto), this);
            m_Server.RegisterDtoHandler(typeof(InputDtoCollection), this);
            m_Server.RegisterDtoHandler(typeof(InitRequest), this);
        }

        protected override void Process(IncomingData dto)
        {
            // Tested in order by runtime type; data matching no branch is dropped without a reply.
            if (dto.Data is JoinRoomRequest)
            {
                JoinRoom(dto.Sender, dto.Data as JoinRoomRequest);
            }
            else if (dto.Data is JoinGameRequest)
            {
                JoinGame(dto.Sender, (JoinGameRequest)dto.Data);
            }
            else if (dto.Data is LeaveGameRequest)
            {
                LeaveGame(dto.Sender, (LeaveGameRequest)dto.Data);
            }
            else if (dto.Data is InputDtoCollection)
            {
                UpdateInputs((InputDtoCollection)dto.Data, dto.Sender.Id);
            }
            else if (dto.Data is InitRequest)
            {
                SendInitResponse(dto.Sender);
            }
        }

        void JoinRoom(IConnection from, JoinRoomRequest request)
        {
            Logger.Trace("JoinRoom request from {0} - {1}", from.Ip, request.PlayerName);

            // Incremented before the join is tried, so a failed join still uses up its id: a
            // success, a failure and a success give ids 1, 2 and 3, and 2 is never handed out.
            int id = ++m_CurrentId;
            JoinRoomResponse response;

            try
            {
                AddToRoom(from.Id, id, request.PlayerName);
                Logger.Trace("{0} - {1} joined the room with id {2}", from.Ip, request.PlayerName, id);
                response = new JoinRoomResponse()
                {
                    Success = true,
                    PlayerId = id,
                    RequestId = request.RequestId
                };
            }
            catch (System.Exception ex)
            {
                // Any failure, including one the room throws after AddToRoom has taken the pad out
                // again, becomes a failure reply with PlayerId -1 instead of propagating.
                Logger.Error(ex.Message);

                response = new JoinRoomResponse()
                {
                    Success = false,
                    PlayerId = -1,
                    RequestId = request.RequestId
                };
            }

            SendJoinRoomResponse(response, request.PlayerName, from);
        }

        public void LeaveRoom(IConnection from)
        {
            Logger.Trace("{0} leaving room. Removing players.", from.Ip);

            // A connection that never joined has no entry, so nothing is removed or announced.
            if (m_Inputs.TryGetValue(from.Id, out Dictionary<int, NetworkGamePad> inputSet))
            {
                // The keys are copied first because removing from a dictionary while enumerating
                // its key collection throws.
                var keyList = inputSet.Keys.ToList();
                foreach (var key in keyList)
                {
                    // Each player leaves the room, loses its pad and is announced before the next
                    // one is handled.
                    m_Room.LeaveRoom(key);
                    m_Inputs[from.Id].Remove(key);
                    SendPlayerLeftRoom(key);
                }

                m_Inputs.Remove(from.Id);
            }
        }

        void JoinGame(IConnection from, JoinGameRequest request)
        {
            Logger.Trace("JoinGame request from {0} - {1}", from.Ip, request.PlayerId);

            bool success = false;
            int colorId = -1;

            // The player id must belong to the sender's connection; otherwise the request is
            // logged and gets no reply at all.
            if (m_Inputs.TryGetValue(from.Id, out Dictionary<int, NetworkGamePad> inputSet) && inputSet.ContainsKey(request.PlayerId))
            {
                try
                {
                    // Only JoinGameException becomes a failure reply; any other exception leaves
                    // without a response. On failure colorId stays -1.
                    colorId = m_Room.JoinGame(request.PlayerId, request.AutoAim, (ETeam) request.Team);
                    Logger.Trace("{0} - {1} has joined the game on team {2}", from.Ip, request.PlayerId, (ETeam) request.Team);
                    success = true;
                }
                catch (JoinGameException ex)
                {
                    Logger.Error("Error joining game: " + ex.Message);
                    success = false;
                }
            }
            else
            {
                Logger.Error("Received invald join game request with id {0}", request.PlayerId);
                return;
            }

            
            var response = new JoinGameResponse()
            {
                Success = success,
                PlayerId = request.PlayerId,
                RequestId = request.RequestId,
                Team = request.Team,
                ColorId = colorId
            };

            SendJoinGameResponse(response, from);
        }

        void LeaveGame(IConnection from, LeaveGameRequest dto)
        {
            bool success = false;

            // Same ownership check as JoinGame: a player id not owned by this connection is logged
            // and gets no reply.
            if (!m_Inputs.TryGetValue(from.Id, out Dictionary<int, NetworkGamePad> inputSet) || !inputSet.ContainsKey(dto.PlayerId))
            {
                Logger.Error("Received invalid leave game request with id {0}", dto.PlayerId);
                return;
            }

            try
            {
                m_Room.LeaveGame(dto.PlayerId);
                Logger.Trace("{0} - {1} has left the game", from.Ip, dto.PlayerId);
                success = true;
            }
            catch (LeaveGameException ex)
            {
                Logger.Error("Error leaving game: " + ex.Message);
                success = false;
            }

            var response = new LeaveGameResponse()
            {
                PlayerId = dto.PlayerId,
                RequestId = dto.RequestId,
                Success = success
            };

            SendPlayerLeftGame(response, from);
        }

        void UpdateInputs(InputDtoCollection collection, long senderId)
        {
            // An unknown connection drops the whole collection. Below, unknown player ids are
            // skipped one at a time, so one stale id does not block the others.
            if (!m_Inputs.TryGetValue(senderId, out Dictionary<int, NetworkGamePad> inputSet))
            {
                Logger.Error("Tried to update inputs for invalid connection ID: " + senderId);
                return;
            }

            foreach (var input in collection.Inputs)
            {
                if(inputSet.TryGetValue(input.PlayerId, out NetworkGamePad pad))
                {
                    pad.UpdateInput(input);
                }
                else
                {
                    Logger.Trace("Received input for invalid id {0} on connection id {1}", input.PlayerId, senderId);
                }
            }
        }

        /// <summary>
        /// The pad is registered here before the room join. If the room throws, the pad is taken out
        /// again.
        /// </summary>
        void AddToRoom(long connectionId, int id, string playerName)
        {
            // The first player of a connection creates its inner dictionary; later players are
            // added to it.
            if (m_Inputs.TryGetValue(connectionId, out Dictionary<int, NetworkGamePad> inputSet))
            {
                inputSet.Add(id, new NetworkGamePad());
            }
            else
            {
                m_Inputs.Add(connectionId, new Dictionary<int, NetworkGamePad>());
                m_Inputs[connectionId].Add(id, new NetworkGamePad());
            }

            try
            {
                // The room receives the same pad instance stored in m_Inputs, so later
                // UpdateInputs calls reach the room's player through it.
                m_Room.JoinRoom(id, playerName, m_Inputs[connectionId][id], connectionId);
            }
            catch
            {
                // Only the pad is removed; an inner dictionary created above stays, possibly
                // empty.
                m_Inputs[connectionId].Remove(id);
                throw;
            }
        }

        void SendJoinRoomResponse(JoinRoomResponse response, string name, IConnection to)
        {
            // The requester always gets its reply first, whether the join succeeded or not.
            var packet = new Packet(EPacketType.JoinRoomResponse, response);
            m_Server.Send(to, packet.Serialize(), EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);

            // Send all other players the player joined room info
            if (response.Success)
            {
                // Reads the player back from the room by the new id, which exists only because
                // AddToRoom succeeded; the notice skips the requesting connection.
                packet = new Packet(EPacketType.PlayerJoinedRoom, m_Room.Players[response.PlayerId].ToDto());
                m_Server.SendAll(packet.Serialize(), to, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);
            }
        }

        void SendJoinGameResponse(JoinGameResponse response, IConnection to)
        {
            var packet = new Packet(EPacketType.JoinGameResponse, response);
            m_Server.Send(to, packet.Serialize(), EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);

            // Send all other players the player joined game info
            if (response.Success)
            {
                // Team and color are copied from the reply, so other clients get the same values
                // as the joining client.
                packet = new Packet(EPacketType.PlayerJoinedGame, new PlayerJoinedGameDto()
                {
                    PlayerId = response.PlayerId,
                    Team = response.Team,
                    ColorId = response.ColorId
                });

                m_Server.SendAll(packet.Serialize(), to, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);
            }
        }

        void SendPlayerLeftGame(LeaveGameResponse response, IConnection to)
        {
            var packet = new Packet(EPacketType.LeaveGameResponse, response);
            m_Server.Send(to, packet.Serialize(), EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);

            // Send all other players the player left game info
            if (response.Success)
            {
                var dto = new PlayerLeftGameDto()
                {
                    PlayerId = response.PlayerId,
                };

                packet = new Packet(EPacketType.PlayerLeftGame, dto);

                m_Server.SendAll(packet.Serialize(), to, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);
            }
        }

        void SendPlayerLeftRoom(int id)
        {
            var dto = new PlayerLeftRoomDto()
            {
                PlayerId = id
            };

            var packet = new Packet(EPacketType.PlayerLeftRoom, dto);

            // Unlike the other notices, this passes null where they pass the requesting
            // connection.
            m_Server.SendAll(packet.Serialize(), null, EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);
        }

        void SendInitResponse(IConnection connection)
        {
            // Builds a snapshot of room members, game players with team and color, and goals
            // scored; each array is sent together with its length.
            var players = m_Room.Players.Select(x => x.Value.ToDto()).ToArray();
            var gamePlayers = m_Room.GameController.Players.Select(x => new PlayerJoinedGameDto()
            {
                PlayerId = x.Key,
                Team = (int)x.Value.Team,
                ColorId = x.Value.ColorId
            }).ToArray();

            var goalDtos = m_Room.GameController.Events.Goals.Select(x => x.ToDto()).ToArray();

            var initResponse = new InitResponse()
            {
                GameModel = m_Room.GameController.Model.ToDto(),
                Players = players,
                NumPlayers = players.Length,
                PlayerTeams = gamePlayers,
                NumPlayerTeams = gamePlayers.Length,
                GoalsScored = goalDtos,
                NumGoalsScored = goalDtos.Length
            };

            // Sent only to the requesting connection, never broadcast.
            Packet packet = new Packet(EPacketType.InitResponse, initResponse);

            // Channel 5 keeps the snapshot in order with the join and leave notices.
            m_Server.Send(connection, packet.Serialize(), EDeliveryMethod.ReliableOrdered, (int)EMessageChannel.ServerEvents);

            Logger.Trace("Sending init response");
        }
    }
}
