using System;
using UnityEngine;
using HockeyModules.DataModel;

namespace Game.Gameplay
{
    /// <summary>
    /// Fills the event log with 100 random goals, alternating Away and Home.
    /// </summary>
    class Tests
    {
        public void RunTests()
        {
            for ( int i = 0; i < 100; i++ )
            {
                ETeam team = i % 2 == 0 ? ETeam.Away : ETeam.Home;
                // Scorer numbers come from 1 to 5 when the team is Home, and from 6 to 10
                // otherwise. Roughly one value in a hundred is replaced with -1.
                var goal = new Goal(team, UnityEngine.Random.Range(1, 1000), TimeSpan.MaxValue, team == ETeam.Home ? UnityEngine.Random.Range(1, 6) : UnityEngine.Random.Range(6, 11), UnityEngine.Random.Range(0, 100) == 0 ? -1 : UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100) == 1 ? -1 : UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(1, 2), UnityEngine.Random.Range(0, 100) == 0 ? -1 : UnityEngine.Random.Range(0, 100), UnityEngine.Random.Range(0, 100) == 0 ? -1 : UnityEngine.Random.Range(0, 100));
                GameEvents.Instance.AddEvent(goal);
            }
        }
    }
}
