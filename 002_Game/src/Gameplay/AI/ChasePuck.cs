/*
 * Runs for the team's player nearest the puck. It hands off to ReturnHome once the player is no
 * longer nearest, or to CarryPuck once the player gains the puck. Otherwise it may body-check an
 * opposing carrier within CheckRadius and then sets the chase steering. Checks are gated by a
 * one-second cooldown and by a reaction delay after entry that depends on difficulty.
 */
using UnityEngine;
using HockeyModules.DataModel;
using System;
using Game.Physics;
using System.Collections.Generic;

namespace Game.Gameplay.AI
{
    internal class ChasePuck : StateMachine.State
    {
        private readonly PlayerAI m_AI;
        private readonly HockeyPlayerPhysics m_Player;
        private TimeSpan k_CheckCooldown = TimeSpan.FromSeconds(1);
        private DateTime m_LastCheck = DateTime.MinValue;
        private TimeSpan k_HitStunLength = TimeSpan.FromSeconds(1);

        private DateTime m_EnterTime = DateTime.MinValue;

        private EGameDifficulty m_GameDifficulty;

        /// <summary>
        /// Reaction delay in milliseconds after OnEnter. The difficulty passed in must be a key
        /// here, or the lookup in Execute throws.
        /// </summary>
        private Dictionary<EGameDifficulty, int> m_DifficultyReactionTimeMap = new Dictionary<EGameDifficulty, int>()
        {
            {EGameDifficulty.Easy, 1000},
            {EGameDifficulty.Normal, 0}
        };

        public ChasePuck ( PlayerAI ai, EGameDifficulty difficulty )
        {
            m_AI = ai;
            m_Player = ai.Player;

            m_GameDifficulty = difficulty;
        }

        public override void Execute ()
        {
            if ( !m_AI.Team.IsClosestToPuck(m_Player) )
            {
                m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
            }
            else if ( m_Player.IsControllingPuck() )
            {
                m_AI.ChangeState(PlayerAIStateMachine.ECommand.CarryPuck);
            }
            else
            {
                var puckController = AIHelpers.GetPuckController();
                if ( puckController != null )
                {
                    var validRange = m_Player.Position.Distance(puckController.Position) < m_Player.CheckRadius;
                    // Example on Easy: after entering at t = 0, no check can fire until after t =
                    // 1 s, and a check at 1.2 s blocks the next one until after 2.2 s. m_LastCheck
                    // starts at MinValue, so only the reaction delay gates the first check.
                    var isNotOnCooldown = m_LastCheck + k_CheckCooldown < DateTime.UtcNow && m_EnterTime + TimeSpan.FromMilliseconds(m_DifficultyReactionTimeMap[m_GameDifficulty]) < DateTime.UtcNow;
                    if ( validRange && isNotOnCooldown )
                    {
                        m_Player.Check(puckController);
                        m_LastCheck = DateTime.UtcNow;
                    }
                }

                m_Player.SetChasePuck();
            }
        }

        public override void OnEnter ()
        {
            m_EnterTime = DateTime.UtcNow;
        }

        public override void OnExit ()
        {
        }
    }
}
