/*
 * Idle state for an AI player that holds near its home position and checks its transitions on
 * every Execute. It hands off to ChasePuck when its team reports it closest to the puck, and to
 * ReturnHome when it is farther than the leash distance from home. While a teammate controls the
 * puck, it asks for a pass if its own spot scores higher. Once it has reached its wander spot and
 * its random wait has run out, it picks a new spot from a grid around home and steers there.
 */
namespace Game.Gameplay.AI
{
    using System;
    using Game.Physics;
    using HockeyModules.DataModel;
    using UnityEngine;

    internal class Wait : StateMachine.State
    {
        private readonly PlayerAI m_AI;

        private readonly SteeringBehavior m_Steering = new SteeringBehavior();

        private readonly HockeyPlayerPhysics m_Player;

        private System.Random m_Random;

        private HockeyModules.DataModel.Vector m_WanderPosition = HockeyModules.DataModel.Vector.Zero;

        private TimeSpan m_WaitAtPosLength;

        private DateTime m_StartedWaiting = DateTime.MinValue;

        /// <summary>
        /// Seeded with the player's number, so the same player number always yields the same run of
        /// wait lengths.
        /// </summary>
        public Wait(PlayerAI ai)
        {
            this.m_AI = ai;
            this.m_Player = ai.Player;
            this.m_Random = new System.Random(this.m_Player.Number);
            this.m_WaitAtPosLength = this.GetNextWaitLength();
        }

        public override void Execute()
        {
            // Chasing is checked first and returns at once, so it overrides the leash, pass and
            // wander logic for this tick.
            if (this.m_AI.Team.IsClosestToPuck(this.m_Player))
            {
                this.m_AI.ChangeState(PlayerAIStateMachine.ECommand.ChasePuck);
                return;
            }

            if ((this.m_Player.Position - this.m_AI.HomePosition).Magnitude > AIConfig.Instance.LEASH_DISTANCE)
            {
                this.m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
                return;
            }

            HockeyPlayerPhysics puckController = AIHelpers.GetPuckController();
            if (puckController != null && puckController.Team == this.m_Player.Team)
            {
                // The request is sent only when this player's spot scores strictly higher than the
                // puck carrier's.
                if (AIHelpers.GetOffensiveSpotScore(this.m_Player) >
                    AIHelpers.GetOffensiveSpotScore(puckController))
                {
                    MessageRouter.Instance.SendMessage
                    (
                        this.m_Player.Team,
                        MessageRouter.EMessageType.RequestPass,
                        puckController.Number,
                        this.m_Player
                    );
                }
            }

            // Both conditions must hold. Right after OnEnter the wander spot is the current
            // position, so the distance is zero and only the timer decides when to move.
            if (this.m_WanderPosition.Distance(this.m_Player.Position) < AIConfig.Instance.WANDER_POINT_TOLERANCE &&
                this.WaitedAtSpotLongEnough())
            {
                this.NewWanderSpot();
            }

            // Set the player's destination to the wander position and let the player navigate there.
            AIHelpers.SetArrivePoint(this.m_Player, this.m_WanderPosition);
        }

        public override void OnEnter()
        {
            // Making the current position the target and zeroing the move vector keeps the player
            // in place until the first new spot is chosen.
            this.m_WanderPosition = this.m_Player.Position;
            this.m_Player.SetMoveVector(HockeyModules.DataModel.Vector.Zero);
            this.m_StartedWaiting = DateTime.UtcNow;
        }

        public override void OnExit()
        {
            this.m_StartedWaiting = DateTime.MinValue;
        }

        private bool WaitedAtSpotLongEnough()
        {
            return (this.m_StartedWaiting + this.m_WaitAtPosLength) < DateTime.UtcNow;
        }

        private System.TimeSpan GetNextWaitLength()
        {
            // NextDouble is in [0, 1), so each wait lasts from 0.25 up to just under 1.25 seconds.
            return System.TimeSpan.FromSeconds(0.25 + (this.m_Random.NextDouble() * 1.0));
        }

        private void NewWanderSpot()
        {
            // The timer restarts when the spot is picked, not on arrival, so travel time counts
            // toward the wait.
            this.m_StartedWaiting = DateTime.UtcNow;
            this.m_WanderPosition = this.LookForDestination();
            this.m_WaitAtPosLength = this.GetNextWaitLength();
        }

        /// <summary>
        ///     Samples around the player's home position in a grid and looks for the best spot on the ice to go to.
        ///     Returns that location for callers to then set into the player's steering behaviors.  Uses the
        ///     offensive/defensive spot scores to determine the best spot (depending on the team's possesion status).
        /// </summary>
        public HockeyModules.DataModel.Vector LookForDestination()
        {
            // The result starts at the current position, so if no sample scores strictly higher,
            // the player stays where it is. The grid steps by 2; for example, a WANDER_DISTANCE of
            // 4 gives offsets -4, -2, 0, 2 and 4, or 25 samples.
            HockeyModules.DataModel.Vector result = this.m_Player.Position;
            for (float dZ = -AIConfig.Instance.WANDER_DISTANCE; dZ <= AIConfig.Instance.WANDER_DISTANCE; dZ += 2f)
            {
                EZone zone = AIHelpers.GetZone(this.m_Player.Team, this.m_Player.Position);
                // Possession is checked again for each row, so one search can mix offensive and
                // defensive scoring if it changes mid-search.
                if (this.m_AI.Team.HasPossession())
                {
                    float bestScore = AIHelpers.GetOffensiveSpotScore(result, this.m_Player.Team);
                    for (float dX = -AIConfig.Instance.WANDER_DISTANCE; dX <= AIConfig.Instance.WANDER_DISTANCE; dX += 2f)
                    {
                        HockeyModules.DataModel.Vector pos = this.m_AI.HomePosition + 
                            new HockeyModules.DataModel.Vector(dX, dZ, 0);
                        float offensiveScore = AIHelpers.GetOffensiveSpotScore(pos, this.m_Player.Team);
                        // A strict comparison keeps the earliest sample on ties. bestScore
                        // restarts from the carried-over result at each row, so the best spot
                        // persists across rows.
                        if (offensiveScore > bestScore)
                        {
                            result = pos;
                            bestScore = offensiveScore;
                        }
                    }
                }
                else
                {
                    float bestScore = AIHelpers.GetDefensiveSpotScore(result, this.m_Player.Team);
                    for (float dX = -AIConfig.Instance.WANDER_DISTANCE; dX <= AIConfig.Instance.WANDER_DISTANCE; dX += 2f)
                    {
                        HockeyModules.DataModel.Vector pos = 
                            this.m_AI.HomePosition + new HockeyModules.DataModel.Vector(dX, dZ, 0);
                        float defScore = AIHelpers.GetDefensiveSpotScore(pos, this.m_Player.Team);
                        if (defScore > bestScore)
                        {
                            result = pos;
                            bestScore = defScore;
                        }
                    }
                }
            }

            return (result);
        }
    }
}
