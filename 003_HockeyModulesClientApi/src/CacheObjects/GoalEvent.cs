/*
 * Immutable record of one goal. It holds the scoring hockey player, two assist slots, the period
 * and time left when the goal was scored, and the Player entry linked to the scorer and to each
 * assist.
 */
using System;
using HockeyModules.DataModel;

namespace HockeyModules.ClientApi.CacheObjects
{
    public class GoalEvent
    {
        public readonly HockeyPlayer Scorer;
        public readonly HockeyPlayer Assist1;
        public readonly HockeyPlayer Assist2;
        public readonly int Period;
        public readonly TimeSpan TimeLeft;
        public readonly Player PlayerScorer;
        public readonly Player PlayerAssist1;
        public readonly Player PlayerAssist2;

        /// <summary>
        /// Copies each argument into its matching readonly field without checking any of them, so
        /// null assists are stored as given.
        /// </summary>
        public GoalEvent(HockeyPlayer scorer, HockeyPlayer assist1, HockeyPlayer assist2, int period, TimeSpan timeLeft, Player playerScorer, Player playerAssist1, Player playerAssist2)
        {
            this.Scorer = scorer;
            this.Assist1 = assist1;
            this.Assist2 = assist2;
            this.Period = period;
            this.TimeLeft = timeLeft;
            this.PlayerScorer = playerScorer;
            this.PlayerAssist1 = playerAssist1;
            this.PlayerAssist2 = playerAssist2;
        }
    }
}
