using System;
using System.Collections.Generic;
using HockeyModules.DataModel;

namespace HockeyModules.ClientApi.CacheObjects
{
    /// <summary>
    /// A representation of the game world, based on the cached replica of the game world.
    /// This contains all the data needed to render the game, and not much else.
    /// 
    /// It is a view model that is derived from the DataModel.
    /// 
    /// This should be completely read-only for client application, 
    /// because it is the model that is replicated from the server.
    /// </summary>
    public class GameViewModel
    {
        public TimeSpan TimeLeft = TimeSpan.Zero;
        public int Period = 0;

        /// <summary>
        /// Starts empty; a team key is only present once filled, so readers should use TryGetValue.
        /// </summary>
        public Dictionary<ETeam, List<HockeyPlayerViewModel>> Players = new Dictionary<ETeam, List<HockeyPlayerViewModel>>();

        public GoalieViewModel HomeGoalie = new GoalieViewModel();
        public GoalieViewModel AwayGoalie = new GoalieViewModel();
        
        public PuckViewModel Puck = new PuckViewModel();

        /// <summary>
        /// Zero-length array, not null, so readers can iterate without a null check.
        /// </summary>
        public ESoundEvent[] SoundEvents = new ESoundEvent[0];
        public EGameState GameState = EGameState.BeforeStart;
    }

    public class GoalieViewModel
    {
        public Vector Position;
        public EGoalieState State;

        public int Stamina;
    }

    public class HockeyPlayerViewModel
    {
        public int Id;
        public bool HasPuck;
        public Vector Facing;
        public Vector Position;
        public Vector Velocity;
        public EPlayerState State;
        /// <summary>
        /// Holds an id of the player controlling this skater; the value used for none is not set
        /// here.
        /// </summary>
        public int SelectedBy;

        /// <summary>
        /// Charge and ShotVariance are floats whose ranges are not checked here.
        /// </summary>
        public float Charge;
        public float ShotVariance;

        public int Stamina;

        public Vector ShotDirection;
    }
}
