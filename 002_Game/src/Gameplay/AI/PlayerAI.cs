/*
 * Per-player AI that owns a seven-state machine starting in ReturnHome and runs it once per
 * Update. TeamAI steers it through ChangeState, ReceivePass and RespondToPassRequest.
 */
using HockeyModules.DataModel;
using UnityEngine;
using Game.Physics;

namespace Game.Gameplay.AI
{
    internal class PlayerAI
    {
        public readonly HockeyPlayerPhysics Player;
        public readonly TeamAI Team;
        /// <summary>
        /// Stays at the origin until SetHomePosition is called.
        /// </summary>
        public Vector HomePosition { get; private set; }

        private readonly PlayerAIStateMachine m_StateMachine;
        /// <summary>
        /// Kept in a field so ReceivePass can give this state a new target without going through
        /// the state machine.
        /// </summary>
        private readonly ReceivePass m_ReceivePassState;
        private SteeringBehavior m_Steering = new SteeringBehavior();

        public PlayerAI ( TeamAI team, HockeyPlayerPhysics player, EGameDifficulty difficulty )
        {
            Player = player;
            Team = team;

            HomePosition = Vector.Zero;
            m_ReceivePassState = new ReceivePass(this);

            m_StateMachine = new PlayerAIStateMachine(new ReturnHome(this),
                new Wait(this),
                new ChasePuck(this, difficulty),
                new CarryPuck(this),
                m_ReceivePassState,
                new OneTimer(this),
                new Shoot(this));
        }

        public void SetHomePosition ( Vector newHomePos )
        {
            HomePosition = newHomePos;
        }

        public void Update ()
        {
            m_StateMachine.Execute();
        }

        public void ChangeState ( PlayerAIStateMachine.ECommand command )
        {
            m_StateMachine.ChangeState(command);
        }

        public void ReceivePass ( Vector passPos, Vector passVector )
        {
            // The target is the pass origin plus the pass vector, stored before any transition.
            // The transition table accepts ReceivePass only from Wait and ReturnHome.
            m_ReceivePassState.SetPassVector(passPos + passVector);
            if ( m_StateMachine.CurrentState is global::ReceivePass )
            {
                return;
            }

            m_StateMachine.ChangeState(PlayerAIStateMachine.ECommand.ReceivePass);
        }

        public void RespondToPassRequest ( HockeyPlayerPhysics target )
        {
            // Does nothing unless the player is currently carrying the puck.
            if ( m_StateMachine.CurrentState is CarryPuck )
            {
                ( m_StateMachine.CurrentState as CarryPuck ).AttemptPass(target);
            }
        }
    }
}
