/*
 * Intermission state: on entry it sets up the next period's clock when play should continue, and
 * it queues the match-stop sound.
 */
using HockeyModules.DataModel;
using System;


namespace Game
{
    public class EndPeriodState : StateMachine.State
    {
        private readonly GameClock m_Clock;
        private readonly TimeSpan m_PeriodLength;
        public EndPeriodState(GameClock clock, TimeSpan periodLength)
        {
            m_Clock = clock;
            m_PeriodLength = periodLength;
        }


        public override void Execute()
        {
        }

        public override void OnEnter()
        {
            // The clock is left at zero only when period 3 or later ends with unequal scores.
            // Example: period 3 ending 2-1 keeps period 3, so GameController sees the game as
            // over; 2-2 gives period 4 with a full clock.
            if (m_Clock.Period <= 2 || GameEvents.Instance.AwayScore == GameEvents.Instance.HomeScore)
            {
                m_Clock.Reset(m_PeriodLength);
                ++m_Clock.Period;
            }
            SoundEvents.Instance.AddEvent(ESoundEvent.matchStop);
        }

        public override void OnExit()
        {
        }
    }
}
