/*
 * Runs one hockey match on the server. The constructor loads the game model, applies configuration
 * overrides, and builds the physics model, a state machine of six states and both team AIs. Each
 * call to Tick maps the current state to an EGameState, runs AI and player movement during warmup
 * and play, and issues state changes from clock, score and timer checks. Humans join and leave
 * through AddPlayer and RemovePlayer, which share the m_Controls map with the states. Goals arrive
 * through the callback given to PlayState; it records the goal and switches to the goal state.
 */
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Physics;
using Game.Gameplay.AI;

namespace Game
{
    public class GameController
    {
        /// <summary>
        /// The color pool holds 0 through MAX_PLAYERS, which is 21 ids.
        /// </summary>
        const int MAX_PLAYERS = 20;
        Gameplay.Tests tests = new Gameplay.Tests();

        private GameModel m_Model;
        public bool IsAIEnabled { get { return m_Model.AIEnabled; } }
        public GameEvents Events { get; private set; } // all the events that occur during a game (e.x. goals, hits)
        private GamePhysicsModel m_GamePhysicsModel;
        /// <summary>
        /// Rebuilt on each read and holding only controls that have a selected player. The result
        /// is a new dictionary, so changing it does not touch m_Controls.
        /// </summary>
        public Dictionary<int, PlayerControls> Players
        {
            get
            {
                return m_Controls
                        .Where(x => x.Value.Selected != null)
                        .ToDictionary(x => x.Key, y => y.Value);
            }
        }
        public GameModel Model { get { return m_Model; } }
        public GamePhysicsModel Physics { get { return m_GamePhysicsModel; } }
        public EGameState GameState { get { return m_GameState; } }
        private GameStateMachine m_GameStateMachine;
        private MessageRouter m_MessageRouter;
        private Dictionary<int, PlayerControls> m_Controls = new Dictionary<int, PlayerControls>();
        private readonly TeamAI m_AwayTeamAI;
        private readonly TeamAI m_HomeTeamAI;
        /// <summary>
        /// After m_GameEnded, the game-over screen lasts this long before the game resets to
        /// warmup.
        /// </summary>
        private TimeSpan m_EndGameLength = TimeSpan.FromSeconds(10);
        private DateTime m_GameEnded = DateTime.MinValue;
        /// <summary>
        /// After m_GoalCelebrationStart, the goal state waits this long before a faceoff or the end
        /// of the game.
        /// </summary>
        private TimeSpan m_GoalCelebrationLength = TimeSpan.FromSeconds(5);
        private DateTime m_GoalCelebrationStart = DateTime.MinValue;
        /// <summary>
        /// Time of the last AI pass, which UpdateAI uses to throttle updates by difficulty.
        /// </summary>
        private DateTime LastAIUpdate = DateTime.MinValue;
        private EGameState m_GameState = EGameState.Warmup;
        /// <summary>
        /// Off-rink spot where deactivated player objects are parked.
        /// </summary>
        private Vector m_InactivePlayerPos = new Vector(1000, 1000, 0);
        private EGameDifficulty m_Difficulty;
        private Stack<int> m_AvailableColors = new Stack<int>();
        /// <summary>
        /// Minimum milliseconds between AI passes for each difficulty: Easy waits 100 ms, and
        /// Normal updates on every tick.
        /// </summary>
        private Dictionary<EGameDifficulty, int> m_DifficultyReactionTimeMap = new Dictionary<EGameDifficulty, int>()
        {
            {EGameDifficulty.Easy, 100},
            {EGameDifficulty.Normal, 0}
        };

        public GameController(Configuration config)
        {
            m_Difficulty = config.Difficulty;
            Events = new GameEvents();
            // The overrides below change the model before BuildGameFromConfig runs, so the physics
            // model is built from the overridden teams and names.
            m_Model = DeserializeModel();

            // override teams from config
            if (config.HomeTeam != null) m_Model.Teams[ETeam.Home] = config.HomeTeam;
            if (config.AwayTeam != null) m_Model.Teams[ETeam.Away] = config.AwayTeam;
            if (config.HomeTeamNames != null)
            {
                // A roster role missing from the names map makes the indexer throw
                // KeyNotFoundException.
                foreach (var player in m_Model.Players[ETeam.Home])
                    player.Name = config.HomeTeamNames[player.Role];
            }
            if (config.AwayTeamNames != null)
            {
                foreach (var player in m_Model.Players[ETeam.Away])
                    player.Name = config.AwayTeamNames[player.Role];
            }

            m_Model.AIEnabled = config.AIEnabled;

            m_GamePhysicsModel = ServerGameBuilder.Instance.BuildGameFromConfig(m_Model);

            m_GameStateMachine = new GameStateMachine(
                new WarmupState(m_Model.GameClock, m_Controls, m_GamePhysicsModel, m_Model.AIEnabled),
                new FaceoffState(m_GamePhysicsModel, m_Controls),
                new PlayState(m_Model.GameClock, OnGoalScored, m_GamePhysicsModel),
                new GoalState(Events, m_GamePhysicsModel,  m_Controls),
                new EndPeriodState(m_Model.GameClock, config.PeriodLength),
                new EndGameState()
            );

            Gameplay.AI.AIConfig.Load();
            m_AwayTeamAI = new TeamAI(m_GamePhysicsModel, ETeam.Away, m_Difficulty);
            m_HomeTeamAI = new TeamAI(m_GamePhysicsModel, ETeam.Home, m_Difficulty);
            m_MessageRouter = new MessageRouter(m_HomeTeamAI, m_AwayTeamAI);

            // initialize the pool of available colors, which is just a stack from 0 to
            // the max number of players in the game
            for (int i = MAX_PLAYERS; i >= 0; --i)
                m_AvailableColors.Push(i);

            // deactivate all players game objects because no human is in control yet.
            if (!m_Model.AIEnabled)
            {
                // Without AI, every player object starts hidden and parked, and AddPlayer shows
                // the one a human takes.
                m_GamePhysicsModel.HockeyPlayers
                                  .SelectMany(x => x.Value)
                                  .ToList()
                                  .ForEach(SetInactive);
            }
        }

        /// <summary>
        /// A team counts as full when its number of controls equals the model's player count for
        /// that team. Both checks run before a color is taken from the pool. The popped color id is
        /// returned to the caller and goes back on the pool in RemovePlayer.
        /// </summary>
        public int AddPlayer(int id, IGamePad input, bool autoAim, ETeam team)
        {
            // Don't let too many players on the team: the player may have to switch teams
            // or the UI will filter out closed team buttons.
            if (m_Controls.Count(x => x.Value.Team == team) >= m_Model.Players[team].Count)
                throw new JoinGameException("Player {0} tried to join team {1} but it was full.", id, team);

            if (m_Controls.ContainsKey(id))
                throw new JoinGameException("Player {0} is already on a team.", id);

            int colorId = m_AvailableColors.Pop();
            PlayerControls controls = new PlayerControls(id, colorId, input, autoAim, m_GamePhysicsModel, this);
            controls.Enabled = true;

            controls.SetTeam(team);

            // The constructor hid this object, so it is shown again and placed at the origin.
            if (!m_Model.AIEnabled)
            {
                controls.Selected.gameObject.SetActive(true);
                controls.Selected.transform.position = Vector.Zero.ToUnityVector3();
            }
            m_Controls.Add(id, controls);
            return colorId;
        }

        public void RemovePlayer(int id)
        {
            PlayerControls controls;
            // Reverses AddPlayer: the color goes back on the pool and the controls leave
            // m_Controls before the player object is changed.
            if (!m_Controls.TryGetValue(id, out controls))
                throw new LeaveGameException("Player {0} was not found on any team.", id);
            m_AvailableColors.Push(controls.ColorId);

            m_Controls.Remove(id);
            
            if (!m_Model.AIEnabled)
            {
                // A departing player's puck possession is cancelled before the object is hidden
                // and parked off the rink.
                if (m_GamePhysicsModel.Puck.Owner == controls.Selected)
                {
                    m_GamePhysicsModel.Puck.CancelPossession(true);
                }
                controls.Selected.gameObject.SetActive(false);
                controls.Selected.transform.position = m_InactivePlayerPos.ToUnityVector3();
            }
            controls.Destroy();
        }

        public void Tick()
        {
            // Each branch sets m_GameState and picks the next command. Faceoff, goal and
            // intermission neither move players nor run AI. Execute is called on every tick, after
            // any change made here.
            var current = m_GameStateMachine.CurrentState;
            if (current is WarmupState)
            {
                m_GameState = EGameState.Warmup;
                UpdateAI(isWarmup:true);
                UpdatePhysics();
                if (m_Model.GameClock.TimeLeft.TotalSeconds <= 0)
                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.EndPeriod);
            }
            else if (current is FaceoffState)
            {
                m_GameState = EGameState.Faceoff;
                if ((current as FaceoffState).IsDone)
                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.Play);
            }
            else if (current is PlayState)
            {
                m_GameState = EGameState.Play;
                UpdateAI(isWarmup: false);
                UpdatePhysics();
                // Play ends the period when the clock runs out, or at once in overtime as soon as
                // the scores differ.
                if (this.m_Model.GameClock.TimeLeft.TotalSeconds <= 0 || OTGameOver())
                {
                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.EndPeriod);
                }
            }
            else if (current is GoalState)
            {
                m_GameState = EGameState.Goal;
                // After the 5 second celebration, a goal in period 4 or later ends the game;
                // otherwise play resumes with a faceoff.
                if (DateTime.UtcNow > m_GoalCelebrationStart + m_GoalCelebrationLength)
                {
                    if (OTGameOver())
                    {
                        this.m_GameEnded = DateTime.UtcNow;
                        m_GameStateMachine.ChangeState(GameStateMachine.ECommand.EndGame);
                    }
                    else
                    {
                        m_GameStateMachine.ChangeState(GameStateMachine.ECommand.Faceoff);
                    }
                }
            }
            else if (current is EndPeriodState)
            {
                m_GameState = EGameState.Intermission;
                // By now EndPeriodState.OnEnter has reset the clock and advanced the period,
                // unless period 3 or later ended with unequal scores. In that case TimeLeft is
                // still zero, so GameOver holds for period 3.
                if (GameOver() || OTGameOver())
                {
                    this.m_GameEnded = DateTime.UtcNow;
                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.EndGame);
                }
                else
                {
                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.Faceoff);
                }
            }
            else if (current is EndGameState)
            {
                m_GameState = EGameState.Gameover;
                if (DateTime.UtcNow > this.m_GameEnded + m_EndGameLength)
                {
                    // Clearing goals and hits brings both scores back to zero before the next
                    // warmup.
                    GameEvents.Instance.Reset();

                    m_GameStateMachine.ChangeState(GameStateMachine.ECommand.Warmup);
                }
            }
            m_GameStateMachine.Execute();
        }

        /// <summary>
        /// Maps room player id to selected player number for one team.
        /// </summary>
        internal Dictionary<int, int> GetSelectedPlayers(ETeam team)
        {
            return m_Controls.SelectedPlayers(team);
        }

        /// <summary>
        /// Walks the puck's possession history from the latest holder to credit a scorer and up to
        /// two distinct assisters. Example: pops of 7, 7, 12, 7, 3 give scorer 7, assist1 12 and
        /// assist2 3. If the latest holder is null or on the other team, the team's first player
        /// gets the goal and no assists are read. When the history runs out, the
        /// InvalidOperationException catch ends the walk and leaves the assists not yet found null.
        /// </summary>
        private void OnGoalScored(ETeam team)
        {
            var puck = m_GamePhysicsModel.Puck;
            HockeyPlayerPhysics scorer = null;
            HockeyPlayerPhysics assist1 = null;
            HockeyPlayerPhysics assist2 = null;
            try
            {
                scorer = puck.PossessionHistory.Pop();
                if (scorer == null || scorer.Team != team)
                    scorer = m_GamePhysicsModel.HockeyPlayers[team][0];
                else
                {
                    var current = puck.PossessionHistory.Pop();
                    while (current.Number == scorer.Number)
                        current = puck.PossessionHistory.Pop();
                    assist1 = current;


                    current = puck.PossessionHistory.Pop();
                    while (current.Number == assist1.Number || current.Number == scorer.Number)
                        current = puck.PossessionHistory.Pop();
                    assist2 = current;
                }
            }
            catch (InvalidOperationException)
            {
            }
            if (scorer == null)
                scorer = m_GamePhysicsModel.HockeyPlayers[team][0];
            // Room player ids of the humans controlling each credited player; -1 means no human
            // controls that player, or there is no assister.
            var scorerControls = m_Controls.Values.SingleOrDefault(x => x.Selected != null && x.Selected == scorer);
            var assist1Controls = m_Controls.Values.SingleOrDefault(x => x.Selected != null && x.Selected == assist1);
            var assist2Controls = m_Controls.Values.SingleOrDefault(x => x.Selected != null && x.Selected == assist2);
            
            Goal goal = new Goal(team, Model.GameClock.Period, Model.GameClock.TimeLeft, scorer.Number, (assist1 == null) ? -1 : assist1.Number, (assist2 == null) ? -1 : assist2.Number,
                                (scorerControls == null) ? -1 : scorerControls.RoomPlayerId, 
                                (assist1Controls == null) ? -1 : assist1Controls.RoomPlayerId, 
                                (assist2Controls == null) ? -1 : assist2Controls.RoomPlayerId);
            // The goal is recorded before the switch to the goal state, and the celebration timer
            // starts only after both.
            GameEvents.Instance.AddEvent(goal);
            m_GameStateMachine.ChangeState(GameStateMachine.ECommand.Goal);

            m_GoalCelebrationStart = DateTime.UtcNow;
        }

        private bool OTGameOver()
        {
            // Periods 4 and later are overtime, where any score difference ends the game.
            return m_Model.GameClock.Period >= 4 && Events.AwayScore != Events.HomeScore;
        }

        private bool GameOver()
        {
            // Regulation ends only when period 3 runs out with unequal scores; a tie goes to
            // overtime through EndPeriodState.
            return m_Model.GameClock.TimeLeft.TotalSeconds <= 0 && m_Model.GameClock.Period == 3 && Events.AwayScore != Events.HomeScore;
        }
        /// <summary>
        /// Each call moves home skaters, then away skaters, then both goalies, once each.
        /// </summary>
        private void UpdatePhysics()
        {

            m_GamePhysicsModel.HockeyPlayers[ETeam.Home].ForEach(player => player.Move());
            m_GamePhysicsModel.HockeyPlayers[ETeam.Away].ForEach(player => player.Move());
            m_GamePhysicsModel.AwayGoalie.Move();
            m_GamePhysicsModel.HomeGoalie.Move();
        }

        private void UpdateAI(bool isWarmup = false)
        {
            // Returns without AI, and also while the difficulty's reaction time has not passed
            // since the last pass. Both team AIs receive the players currently selected by humans.
            if (!m_Model.AIEnabled || DateTime.UtcNow < (LastAIUpdate + TimeSpan.FromMilliseconds(m_DifficultyReactionTimeMap[m_Difficulty])))
                return;

            LastAIUpdate = DateTime.UtcNow;
            var humanPlayers = m_Controls.Values.Select(x => x.Selected).ToList();

            m_AwayTeamAI.Update(humanPlayers, isWarmup);
            m_HomeTeamAI.Update(humanPlayers, isWarmup);
        }

        public static GameModel DeserializeModel()
        {
            // Rosters come from teams.json in the streaming assets folder and replace the Teams of
            // the model read from the game_model resource.
            var jsonstring = System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "teams.json"));
            var teams = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<ETeam, Team>>(jsonstring);

            var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("game_model");
            var model = Newtonsoft.Json.JsonConvert.DeserializeObject<GameModel>(asset.text);
            model.Teams = teams;
            return model;
        }

        public void RunTests()
        {
            tests.RunTests();
        }

        /// <summary>
        /// Hides a player object and parks it at m_InactivePlayerPos.
        /// </summary>
        private void SetInactive(HockeyPlayerPhysics player)
        {
            player.gameObject.SetActive(false);
            player.transform.position = m_InactivePlayerPos.ToUnityVector3();
        }
    }

    public static class GameControllerExtensions
    {
        /// <summary>
        /// Map of PlayerControls RoomPlayerId -> selected player number on this team.
        /// </summary>
        public static Dictionary<int, int> SelectedPlayers(this Dictionary<int, PlayerControls> playerControls, ETeam team)
        {
            // Keys are the m_Controls keys, which are the ids passed to AddPlayer; controls
            // without a selected player are skipped.
            var ret = new Dictionary<int, int>();
            foreach (var entry in playerControls.Where(x => x.Value.Team == team && x.Value.Selected != null))
                ret.Add(entry.Key, entry.Value.Selected.Number);
            return ret;
        }
        /// <summary>
        /// Map of player number -> room controls player number
        /// </summary>
        public static Dictionary<int, int> PlayersSelected(this Dictionary<int, PlayerControls> playerControls)
        {
            var ret = new Dictionary<int, int>();
            // Inverted map. Add throws ArgumentException if two controls have selected players
            // with the same number.
            foreach (var entry in playerControls.Where(x => x.Value.Selected != null))
                ret.Add(entry.Value.Selected.Number, entry.Key);
            return ret;
        }
    }
}
