/*
 * Defines the base event stamped with team, period and remaining clock time. Also defines
 * SoundEvents, which collects pending sound cues through its most recently constructed instance.
 */
using HockeyModules.DataModel;
using System;
using System.Linq;

namespace Game
{
    public class GameEvent
    {
        public readonly ETeam Team;
        public int Period;
        public TimeSpan TimeLeft;

        public GameEvent(ETeam team, int period, TimeSpan timeLeft)
        {
            Team = team;
            Period = period;
            TimeLeft = timeLeft;
        }
    }

    public class SoundEvents
    {
        public static SoundEvents Instance;

        /// <summary>
        /// Because this is a set, a cue added twice before Reset is reported once.
        /// </summary>
        private System.Collections.Generic.HashSet<ESoundEvent> m_PendingSoundEvents = new System.Collections.Generic.HashSet<ESoundEvent>();

        public SoundEvents()
        {
            Instance = this;

        }

        public void AddEvent(ESoundEvent soundEvent)
        {
            m_PendingSoundEvents.Add(soundEvent);
        }

        /// <summary>
        /// Returns a copy, so cues added later do not appear in it.
        /// </summary>
        public ESoundEvent[] GetEvents()
        {
            return this.m_PendingSoundEvents.ToArray();
        }

        public void Reset()
        {
            m_PendingSoundEvents.Clear();
            m_PendingSoundEvents = new System.Collections.Generic.HashSet<ESoundEvent>();
        }
    }
    
}
