/*
 * Static front end for a networked hockey game client. A coroutine connects, either through NAT
 * introduction via a master server or straight to a loopback address, and then authenticates by
 * name. On success it creates the player and admin handlers and registers the state, init and
 * event handlers for their message types. A repeated Listen call pumps the network, drains the
 * handler queues in a fixed order once initialization is done, and sends throttled input
 * snapshots. Public methods wrap handler requests with success and failure callbacks and update
 * the shared DataCache, while the public events forward subscriptions to the client, the handlers
 * or the cache.
 */
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using HockeyModules.Networking.Lidgren;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace HockeyModules.ClientApi
{
    public static class ClientApi
    {
        /// <summary>
        /// Created by Connect only after a successful auth response and null until then, so the
        /// player and admin methods and the later part of Listen depend on a successful Connect
        /// first.
        /// </summary>
        static PlayerHandler s_PlayerHandler;
        static AdminCommandHandler s_AdminCommandHandler;
        /// <summary>
        /// Starts null, and Disconnect replaces it with a fresh instance, so handlers added through
        /// OnPlayerJoined and the like stay on the old instance and must be added again.
        /// </summary>
        internal static DataCache s_Cache = null;
        static IClient s_Client = new LidgrenClient("game");
        static GameStateHandler s_StateHandler = new GameStateHandler();
        static GameInitializationHandler s_InitHandler = new GameInitializationHandler();
        static GameEventHandler s_GameEventHandler = new GameEventHandler();

        /// <summary>
        /// When false, Listen still processes incoming messages but skips SendInputs.
        /// </summary>
        public static bool SendingInputs = true;

        #region Constructor

        /// <summary>
        /// Set while Connect runs, until the auth response is handled and the DTO handlers are
        /// registered; Listen skips HandleMessages while it is set.
        /// </summary>
        static bool m_Connecting = false;
        #endregion

        #region Public Properties

        public static DataCache Cache
        {
            get { return s_Cache; }
        }

        public static bool Connected
        {
            get { return s_Client.Connected; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Runs as a coroutine: nothing happens until the caller iterates it, and each yield hands
        /// over a nested enumerator from the client, which the runner must also step so that
        /// serverAddress and response get set.
        /// </summary>
        public static IEnumerator Connect(string name, long gameId, IPEndPoint internalAddress, IPEndPoint masterServerAddress, bool local = false)
        {
            // A client that is already connected is disconnected and reused; only a client that is
            // not connected gets Start.
            if (s_Client.Connected)
            {
                Logger.Trace("Client was not null. Disconnecting.");
                s_Client.Disconnect();
            }
            else
            {
                s_Client.Start();
            }

            m_Connecting = true;

            IPEndPoint serverAddress = null;
            if (!local)
            {
                Logger.Trace("Requesting NAT introduction to game host {0}", gameId);

                // The serverAddress is filled in by the callback when the introduction finishes.
                // The next steps depend on it being set by then. The host punches through to the
                // internal address at this client's own port, known once the client has started.
                yield return s_Client.RequestNatIntroduction(gameId, new IPEndPoint(internalAddress.Address, s_Client.Port), masterServerAddress, x => { serverAddress = x; });
            }
            else
            {
                // Local mode skips NAT introduction and targets the loopback address at a fixed
                // port.
                serverAddress = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 14242);
            }
            

            Logger.Trace("Connecting to server at {0}:{1} as {2}.", serverAddress.Address, serverAddress.Port, name);

            AuthResponse response = null;
            // NameLength is the name's character count, so a five-letter name sends 5.
            yield return s_Client.Connect(serverAddress, new AuthRequest() { Name = name, NameLength = name.Length }, x => { response = x; });

            // Only code 1 counts as success; any other code leaves the player and admin handlers
            // uncreated.
            if (response.Code == 1)
            {
                Logger.Trace("Connecting success");
                s_PlayerHandler = new PlayerHandler(s_Client);

                s_AdminCommandHandler = new AdminCommandHandler(s_Client);

                // One GameEventHandler instance receives all five event DTO types and queues them
                // for Listen.
                s_Client.RegisterDtoHandler(typeof(GameStateDto), s_StateHandler);
                s_Client.RegisterDtoHandler(typeof(InitResponse), s_InitHandler);

                s_Client.RegisterDtoHandler(typeof(GoalDto), s_GameEventHandler);
                s_Client.RegisterDtoHandler(typeof(HitDto), s_GameEventHandler);
                s_Client.RegisterDtoHandler(typeof(ResetDto), s_GameEventHandler);
                s_Client.RegisterDtoHandler(typeof(FaceoffDto), s_GameEventHandler);
                s_Client.RegisterDtoHandler(typeof(EmoteDto), s_GameEventHandler);
                
                
            }
            else
            {
                Logger.Trace("Connecting fail");
            }

            m_Connecting = false;

            // The init request goes out reliable and ordered on the Initialization channel; its
            // InitResponse reaches s_InitHandler, whose Initialized flag gates the rest of Listen.
            var initRequest = new Packet(EPacketType.InitRequest, new InitRequest());

            s_Client.SendMessage(initRequest.Serialize(), EDeliveryMethod.ReliableOrdered, EMessageChannel.Initialization);
        }

        public static void Disconnect()
        {
            // Clearing Initialized stops Listen from draining the game handlers and sending inputs
            // once the link is gone.
            s_InitHandler.Initialized = false;
            s_Client.Disconnect();
            s_Cache = new DataCache();
        }

        /// <summary>
        /// Meant to be called repeatedly, for example once per frame. The init queue is drained on
        /// every call, but the player, event, state and admin queues and input sending wait until
        /// initialization has finished.
        /// </summary>
        public static void Listen()
        {
            if(!m_Connecting) s_Client.HandleMessages();
            s_InitHandler.ProcessMessageQueue();

            if (s_InitHandler.Initialized)
            {
                s_PlayerHandler.ProcessMessageQueue();
                s_GameEventHandler.ProcessMessageQueue();
                s_StateHandler.ProcessMessageQueue();
                s_AdminCommandHandler.ProcessMessageQueue();

                if (SendingInputs) SendInputs();
            }
        }

        /// <summary>
        /// The delivery method is looked up in m_ChannelMappings by channel; a channel with no
        /// entry throws KeyNotFoundException.
        /// </summary>
        static void SendMessage(EPacketType type, ISerializable data, EMessageChannel channel)
        {
            var packet = new Packet(type, data);
            s_Client.SendMessage(packet.Serialize(), m_ChannelMappings[channel], channel);
        }

        private static IEnumerator WaitUntil(Func<bool> predicate)
        {
            while (!predicate()) yield return null;
        }
        #endregion

        #region Admin Commands

        public static bool IsAdmin { get { return m_IsAdmin; } }
        static bool m_IsAdmin = false;

        /// <summary>
        /// The admin flag is set only when the server reports success, and before OnSuccess runs,
        /// so the callback already sees IsAdmin as true.
        /// </summary>
        public static void SetAdmin(string password, Action OnSuccess, Action OnFail)
        {
            s_AdminCommandHandler.SetAdmin(password, x =>
            {
                if (x.Success)
                {
                    m_IsAdmin = true;
                    OnSuccess();
                }
                else OnFail();
            });
        }

        /// <summary>
        /// Kick, Ban and ClearBan only turn the handler's reply into one of the two callbacks; they
        /// change no local state.
        /// </summary>
        public static void Kick(int playerId, Action onSuccess, Action onFail)
        {
            s_AdminCommandHandler.Kick(playerId, x =>
            {
                if(x.Success)
                {
                    onSuccess();
                }
                else onFail();
            });
        }

        public static void Ban(int playerId, Action onSuccess, Action onFail)
        {
            s_AdminCommandHandler.Ban(playerId, x =>
            {
                if (x.Success)
                {
                    onSuccess();
                }
                else onFail();
            });
        }

        public static void ClearBan(Action onSuccess, Action onFail)
        {
            s_AdminCommandHandler.ClearBan(x =>
            {
                if (x.Success)
                {
                    onSuccess();
                }
                else onFail();
            });
        }

        #endregion

        #region Callbacks
        /// <summary>
        /// These accessors hold no delegates themselves; they add to and remove from events on the
        /// client, the handlers or the cache.
        /// </summary>
        public static event Action<IMessage> OnDisconnected
        {
            add { s_Client.OnDisconnected += value; }
            remove { s_Client.OnDisconnected -= value; }
        }

        public static event Action<GameModel> OnInit
        {
            add { s_InitHandler.InitializationEvent += value; }
            remove { s_InitHandler.InitializationEvent -= value; }
        }

        /// <summary>
        /// These four forward to s_Cache, so they act on whichever cache instance is current when
        /// add or remove runs.
        /// </summary>
        public static event Action<CacheObjects.Player> OnPlayerLeft
        {
            add { s_Cache.OnPlayerLeft += value; }
            remove { s_Cache.OnPlayerLeft -= value; }
        }

        public static event Action<CacheObjects.Player> OnPlayerJoined
        {
            add { s_Cache.OnPlayerJoined += value; }
            remove { s_Cache.OnPlayerJoined -= value; }
        }

        public static event Action<CacheObjects.Player> OnPlayerJoinedGame
        {
            add { s_Cache.OnPlayerJoinedGame += value; }
            remove { s_Cache.OnPlayerJoinedGame -= value; }
        }

        public static event Action<CacheObjects.Player> OnPlayerLeftGame
        {
            add { s_Cache.OnPlayerLeftGame += value; }
            remove { s_Cache.OnPlayerLeftGame -= value; }
        }

        public static event Action<CacheObjects.GoalEvent> OnGoalScored
        {
            add { s_GameEventHandler.OnGoalScored += value; }
            remove { s_GameEventHandler.OnGoalScored -= value; }
        }

        public static event Action<HitEvent> OnHit
        {
            add { s_GameEventHandler.OnHit += value; }
            remove { s_GameEventHandler.OnHit -= value; }
        }

        public static event Action<GameViewModel> OnGameStateReceived
        {
            add { s_StateHandler.OnGameStateReceived += value; }
            remove { s_StateHandler.OnGameStateReceived -= value; }
        }

        public static event Action OnFaceoff
        {
            add { s_GameEventHandler.OnFaceoff += value; }
            remove { s_GameEventHandler.OnFaceoff -= value; }
        }

        public static event Action<CacheObjects.Emote> OnEmote
        {
            add { s_GameEventHandler.OnEmote += value; }
            remove { s_GameEventHandler.OnEmote -= value; }
        }

        #endregion

        #region PlayerMessages

        /// <summary>
        /// On success the player is created as Local with the server-assigned id and added to the
        /// cache, which raises OnPlayerJoined before onSuccess receives the player.
        /// </summary>
        public static void JoinRoom(string name, Action<CacheObjects.Player> onSuccess, Action onFail)
        {
            s_PlayerHandler.JoinRoom(name, x => 
            {
                if (x.Success)
                {
                    var player = new CacheObjects.Player(x.PlayerId, name, EPlayerType.Local);
                    s_Cache.AddPlayer(player);
                    onSuccess(player);
                }
                else
                {
                    onFail();
                }
            });
        }

        public static void JoinGame(int id, IGamePad input, ETeam team, Action onSuccess, Action onFail, bool autoAim=false)
        {
            s_PlayerHandler.JoinGame(id, (int)team, autoAim, x =>
            {
                if (x.Success)
                {
                    // Dictionary.Add throws if this id already has an input, so joining with the
                    // same id twice without LeaveGame throws inside the callback.
                    s_Cache.m_Inputs.Add(id, input);
                    // The input is keyed by the caller's id while the team change uses the id in
                    // the reply; the reply's team number is cast to EPlayerTeam.
                    s_Cache.ChangePlayerTeam(x.PlayerId, (EPlayerTeam)x.Team, x.ColorId);
                    onSuccess();
                }
                else
                {
                    onFail();
                }
            });
        }

        public static void LeaveGame(int id, Action onSuccess, Action onFail)
        {
            s_PlayerHandler.LeaveGame(id, x =>
            {
                if (x.Success)
                {
                    // Removing an absent id does nothing; the player then becomes a Spectator with
                    // color -1, which raises OnPlayerLeftGame in the cache.
                    s_Cache.m_Inputs.Remove(id);
                    s_Cache.ChangePlayerTeam(x.PlayerId, EPlayerTeam.Spectator, -1);
                    onSuccess();
                }
                else onFail();
            });
        }

        public static void SendEmote(int id, EEmote emoteType)
        {
            var emoteRequest = new Packet(EPacketType.Emote, new EmoteDto() { EmoteType = emoteType, PlayerId = id});
            // Emotes go unreliably on the Chat channel, so a lost one is not resent; this call
            // skips m_ChannelMappings, which has no Chat entry.
            s_Client.SendMessage(emoteRequest.Serialize(), EDeliveryMethod.Unreliable, EMessageChannel.Chat);
        }
        #endregion

        #region Private Methods

        private static void SendInputs()
        {
            // With a 50 ms tick, a send at 1000 ms blocks a call at 1030 ms and lets the next send
            // through at 1050 ms or later; m_LastTick starts at MinValue, so the first call always
            // passes.
            if(DateTime.UtcNow >= m_LastTick + m_TickRate)
            {
                var inputCollection = new InputDtoCollection();
                // Builds one DTO per registered gamepad, each stamped with its player id key.
                inputCollection.Inputs = s_Cache.m_Inputs.Select(x=>x.Value.ToDto(x.Key)).ToArray();
                inputCollection.NumInputs = inputCollection.Inputs.Length;

                if(inputCollection.NumInputs > 0) SendMessage(EPacketType.Input, inputCollection, EMessageChannel.Input);
                // The tick advances even when nothing was sent, so an empty input set does not
                // retry on every call.
                m_LastTick = DateTime.UtcNow;
            }
        }
        #endregion

        #region Serialization Helpers

        /// <summary>
        /// Read only by SendMessage; Initialization, GameEvents and Input all map to reliable
        /// ordered delivery.
        /// </summary>
        private static Dictionary<EMessageChannel, EDeliveryMethod> m_ChannelMappings = new Dictionary<EMessageChannel, EDeliveryMethod>()
        {
            {EMessageChannel.Initialization, EDeliveryMethod.ReliableOrdered },
            {EMessageChannel.GameEvents, EDeliveryMethod.ReliableOrdered },
            {EMessageChannel.Input, EDeliveryMethod.ReliableOrdered}
        };
        #endregion

        #region AutoSend
        private static DateTime m_LastTick = DateTime.MinValue;
        private static TimeSpan m_TickRate = TimeSpan.FromMilliseconds(50);
        #endregion
    }
}
