/*
 * Warmup phase for the state machine. A 15-second clock runs only while enough players are
 * present: one controller with AI on, otherwise at least one on each team. A puck that stays in
 * either net for five seconds is returned to centre. Entering stops and resets the clock and sets
 * period 0. Leaving gets every skater up, refills stamina and cancels shot charges.
 */
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    class WarmupState : StateMachine.State
    {
        private readonly GameClock m_Clock;
        private readonly Dictionary<int, PlayerControls> m_Controls;
        private readonly Physics.GamePhysicsModel m_Model;
        private bool m_Starting;
        private readonly bool m_AIEnabled;
        /// <summary>
        /// MaxValue means the puck is not in a net; otherwise this holds when the puck was first
        /// seen inside one.
        /// </summary>
        private DateTime m_PuckEnteredNet = DateTime.MaxValue;
        private readonly TimeSpan m_ResetDuration = TimeSpan.FromSeconds(5);

        public WarmupState(GameClock clock,
            Dictionary<int, PlayerControls> controls,
            Physics.GamePhysicsModel model,
            bool aIEnabled)
        {
            m_Clock = clock;
            m_Controls = controls;
            m_Model = model;
            m_AIEnabled = aIEnabled;
        }
        
        public override void Execute()
        {
            bool playersReady = m_AIEnabled ? m_Controls.Count > 0 : m_Controls.Values.Any(x => x.Team == ETeam.Home) && m_Controls.Values.Any(x => x.Team == ETeam.Away);
            // The clock is started only when players first become ready, not reset on every call.
            if (playersReady && !m_Starting)
            {
                m_Starting = true;
                m_Clock.Reset(TimeSpan.FromSeconds(15));
                m_Clock.Start();
            }
            if(!playersReady && m_Starting)
            {
                m_Starting = false;
                m_Clock.Stop();
                m_Clock.Reset(TimeSpan.FromSeconds(15));
            }

            if(m_PuckEnteredNet == DateTime.MaxValue && PuckIsInNet())
            {
                m_PuckEnteredNet = DateTime.UtcNow;
            }
            // Leaving the net clears the timer, so the five seconds must be spent in the net
            // without a break.
            if (!PuckIsInNet())
            {
                m_PuckEnteredNet = DateTime.MaxValue;
            }
            else if(m_PuckEnteredNet + m_ResetDuration < DateTime.UtcNow)
            {
                // Drops possession, puts the puck at the origin with zero velocity, clears its
                // possession history and rearms the timer.
                m_Model.Puck.CancelPossession(true);
                m_Model.Puck.SetPosition(UnityEngine.Vector2.zero.FromUnityVector());
                m_Model.Puck.Velocity = Vector.Zero;
                m_Model.Puck.ResetPossessionHistory();
                m_PuckEnteredNet = DateTime.MaxValue;
            }
        }

        public override void OnEnter()
        {
            m_Clock.Stop();
            m_Clock.Reset(TimeSpan.FromSeconds(15));
            m_Clock.Period = 0;
        }

        public override void OnExit()
        {
            m_Starting = false;
            m_Clock.Stop();
            m_Model.HockeyPlayers.SelectMany(x => x.Value).ToList().ForEach(x =>
            {
                x.GetUp();
                x.SetMaxStamina();
                x.ChargeShot.CancelCharging();
            });
        }

        private bool PuckIsInNet()
        {
            var puckPos = m_Model.Puck.transform.position;
            return m_Model.AwayNet.IsPointInNet(puckPos) || m_Model.HomeNet.IsPointInNet(puckPos);
        }
    }
}
