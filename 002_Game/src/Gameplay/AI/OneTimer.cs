/*
 * One-timer shot: charging starts on entry, and when the puck arrives the shot is released at full
 * strength toward a random point on the opposing net.
 */
using UnityEngine;
using HockeyModules.DataModel;
using Game.Physics;

namespace Game.Gameplay.AI
{
    internal class OneTimer : StateMachine.State
    {
        private readonly PlayerAI m_AI;
        private readonly HockeyPlayerPhysics m_Player;

        public OneTimer ( PlayerAI ai )
        {
            m_AI = ai;
            m_Player = ai.Player;
        }

        public override void Execute ()
        {
            if ( m_Player.State == EPlayerState.Falling )
            {
                m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
            }
            else if ( m_Player.HasPuck )
            {
                m_Player.ChargeShot.SetMaxShotStrength();
                m_Player.ShootAtNet();
                m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
            }
            else if ( !m_Player.HasPuck && ( !m_Player.IsPuckComingTowardMe() || AIHelpers.GetControllingTeam() != ETeam.None ) )
            {
                m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
            }
        }

        public override void OnEnter ()
        {
            m_Player.ChargeShot.StartCharging();
        }

        public override void OnExit ()
        {
            // Leaving while still in the Shooting state cancels the unreleased charge.
            if ( m_Player.State == EPlayerState.Shooting )
            {
                m_Player.CancelShot();
            }
        }
    }
}
