/*
 * Tracks players for the client. It sends join-room, join-game and leave-game requests and hands
 * each server reply to the callback stored under that reply's request id. The constructor
 * registers this handler for every message type Process checks, and Process dispatches on the
 * message's runtime type. Player notices update the shared ClientApi.s_Cache: joining the room
 * adds a Remote spectator, joining a game sets team and color, leaving a game reverts to
 * spectator, and leaving the room removes the player.
 */
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using System;
using System.Collections.Generic;

namespace HockeyModules.ClientApi
{
    class PlayerHandler : IncomingDataHandler
    {
        private IClient m_Client;
        /// <summary>
        /// Every request goes out reliable and ordered on the default channel.
        /// </summary>
        private const EDeliveryMethod k_DeliveryMethod = EDeliveryMethod.ReliableOrdered;
        private const EMessageChannel k_MessageChannel = EMessageChannel.Default;
        /// <summary>
        /// Maps each outgoing request id to the caller's callback. Each callback is wrapped to take
        /// the base ISerializable, so one map serves all three response types.
        /// </summary>
        private Dictionary<int, Action<ISerializable>> m_RequestCallbacks = new Dictionary<int, Action<ISerializable>>();
        /// <summary>
        /// All three request methods share this counter and pre-increment it, so the first request
        /// gets id 1 and each later call gets the next id.
        /// </summary>
        private int m_CurrentRequestId = 0;

        /// <summary>
        /// Registers this handler for each message type that Process branches on: three responses
        /// and four player notices.
        /// </summary>
        public PlayerHandler(IClient client)
        {
            m_Client = client;
            m_Client.RegisterDtoHandler(typeof(JoinRoomResponse), this);
            m_Client.RegisterDtoHandler(typeof(JoinGameResponse), this);
            m_Client.RegisterDtoHandler(typeof(PlayerLeftRoomDto), this);
            m_Client.RegisterDtoHandler(typeof(PlayerLeftGameDto), this);
            m_Client.RegisterDtoHandler(typeof(PlayerJoinedRoomDto), this);
            m_Client.RegisterDtoHandler(typeof(PlayerJoinedGameDto), this);
            m_Client.RegisterDtoHandler(typeof(LeaveGameResponse), this);
        }

        override protected void Process(IncomingData dto)
        {
            if (dto.Data is JoinRoomResponse)
            {
                JoinRoomResponse response = (JoinRoomResponse)dto.Data;
                Logger.Trace("Received JoinRoomResponse with requestId " + response.RequestId);
                // The response's RequestId picks the callback stored by JoinRoom. An id with no
                // entry makes the dictionary indexer throw KeyNotFoundException.
                m_RequestCallbacks[response.RequestId](response);
            }
            else if (dto.Data is JoinGameResponse)
            {
                JoinGameResponse response = (JoinGameResponse)dto.Data;
                Logger.Trace("Received JoinGameResponse with requestId " + response.RequestId);
                m_RequestCallbacks[response.RequestId](response);
            }
            else if (dto.Data is LeaveGameResponse)
            {
                LeaveGameResponse response = (LeaveGameResponse)dto.Data;
                Logger.Trace("Received LeaveGameResponse with requestId " + response.RequestId);
                m_RequestCallbacks[response.RequestId](response);
            }
            else if (dto.Data is PlayerLeftRoomDto)
            {
                PlayerLeftRoomDto playerLeftRoom = (PlayerLeftRoomDto)dto.Data;
                Logger.Trace("Received PlayerLeftRoomDto for player " + playerLeftRoom.PlayerId);

                CacheObjects.Player player = ClientApi.s_Cache.Players[playerLeftRoom.PlayerId];
                // Removes the player from the cache entirely, unlike PlayerLeftGameDto, which
                // keeps the player as a spectator.
                ClientApi.s_Cache.RemovePlayer(player.Id);
            }
            else if (dto.Data is PlayerJoinedRoomDto)
            {
                PlayerJoinedRoomDto playerJoinedRoom = (PlayerJoinedRoomDto)dto.Data;
                Logger.Trace("Received PlayerJoinedRoomDto for player " + playerJoinedRoom.PlayerId);

                // Room joiners learned this way are always Remote and start as Spectator with
                // ColorId -1, per the Player constructor.
                CacheObjects.Player player = new CacheObjects.Player(playerJoinedRoom.PlayerId, playerJoinedRoom.Name, EPlayerType.Remote);
                ClientApi.s_Cache.AddPlayer(player);
                // setting the player's team will be done when the PlayerJoinedGameDto is received
            }
            else if (dto.Data is PlayerJoinedGameDto)
            {
                PlayerJoinedGameDto playerJoinedGame = (PlayerJoinedGameDto)dto.Data;
                Logger.Trace("Received PlayerJoinedGameDto for player " + playerJoinedGame.PlayerId);

                // The wire team value is cast straight to EPlayerTeam, so -1, 0 and 1 map to Home,
                // Spectator and Away.
                ClientApi.s_Cache.ChangePlayerTeam(playerJoinedGame.PlayerId, (EPlayerTeam)playerJoinedGame.Team, playerJoinedGame.ColorId);
            }
            else if (dto.Data is PlayerLeftGameDto)
            {
                PlayerLeftGameDto playerLeftGame = (PlayerLeftGameDto)dto.Data;
                Logger.Trace("Received PlayerLeftGameDto for player " + playerLeftGame.PlayerId);

                // Leaving a game keeps the player in the cache but resets team and color to the
                // same values a new Player starts with.
                ClientApi.s_Cache.ChangePlayerTeam(playerLeftGame.PlayerId, EPlayerTeam.Spectator, -1);
            }
        }

        public void JoinRoom(string name, Action<JoinRoomResponse> onResponse)
        {
            // Example: after two earlier requests of any kind, this call uses id 3 for both the
            // packet and the callback key.
            int requestId = ++m_CurrentRequestId;
            JoinRoomRequest request = new JoinRoomRequest()
            {
                PlayerName = name,
                RequestId = requestId
            };

            // The id is checked before serializing and sending, so no packet goes out for a
            // duplicate id.
            if (m_RequestCallbacks.ContainsKey(requestId))
            {
                throw new InvalidOperationException("m_RequestCallbacks already contains key " + requestId);
            }

            byte[] result = new Packet(EPacketType.JoinRoomRequest, request).Serialize();

            Logger.Trace("Sending Join room request with requestId " + requestId);
            m_Client.SendMessage(result, k_DeliveryMethod, k_MessageChannel);

            // The wrapper casts the base response back to JoinRoomResponse before calling the
            // caller's action.
            m_RequestCallbacks.Add(requestId, (x) => onResponse((JoinRoomResponse)x));
        }

        public void JoinGame(int playerId, int team, bool autoAim, Action<JoinGameResponse> onResponse)
        {
            int requestId = ++m_CurrentRequestId;
            JoinGameRequest request = new JoinGameRequest()
            {
                PlayerId = playerId,
                Team = team,
                RequestId = requestId,
                AutoAim = autoAim
            };

            if (m_RequestCallbacks.ContainsKey(requestId))
            {
                throw new InvalidOperationException("m_RequestCallbacks already contains key " + requestId);
            }

            byte[] result = new Packet(EPacketType.JoinGameRequest, request).Serialize();
            m_Client.SendMessage(result, k_DeliveryMethod, k_MessageChannel);

            // Process invokes this with the JoinGameResponse that carries the same RequestId.
            m_RequestCallbacks.Add(requestId, (x) => onResponse((JoinGameResponse)x));
        }

        public void LeaveGame(int playerId, Action<LeaveGameResponse> onResponse)
        {
            int requestId = ++m_CurrentRequestId;
            LeaveGameRequest request = new LeaveGameRequest()
            {
                PlayerId = playerId,
                RequestId = requestId
            };

            if (m_RequestCallbacks.ContainsKey(requestId))
            {
                throw new InvalidOperationException("m_RequestCallbacks already contains key " + requestId);
            }

            byte[] result = new Packet(EPacketType.LeaveGameRequest, request).Serialize();
            m_Client.SendMessage(result, k_DeliveryMethod, k_MessageChannel);

            // Process invokes this with the LeaveGameResponse that carries the same RequestId.
            m_RequestCallbacks.Add(requestId, (x) => onResponse((LeaveGameResponse)x));
        }
    }
}
