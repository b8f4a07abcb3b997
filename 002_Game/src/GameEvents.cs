/*
 * Records a match's goals and hits and notifies listeners. AddEvent files each event by its
 * runtime type and raises the matching event. Scores are counted from the goal list on every read.
 * The most recently constructed GameEvents becomes Instance, which other code uses to record goals
 * and reset the match. Goal and Hit add player numbers to GameEvent; Goal also carries the room
 * ids of controlling humans, with -1 where there are none.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Game.Gameplay;

namespace Game
{
    public class GameEvents
    {
        public static GameEvents Instance; // singleton for easy event recording
        public event System.Action<Goal> OnGoalScored;
        public event System.Action<Hit> OnHit;
        public event System.Action OnReset;
        public event System.Action OnFaceoff;
        /// <summary>
        /// Derived by counting, so a score always matches Goals; each read scans the whole list.
        /// </summary>
        public int HomeScore { get { return m_Goals.Where(x => x.Team == HockeyModules.DataModel.ETeam.Home).Count(); } }
        public int AwayScore { get { return m_Goals.Where(x => x.Team == HockeyModules.DataModel.ETeam.Away).Count(); } }
        public List<Goal> Goals { get { return m_Goals; } }
        public List<Hit> Hits { get { return m_Hits; } }
        private List<Goal> m_Goals = new List<Goal>();
        private List<Hit> m_Hits = new List<Hit>();

        public GameEvents()
        {
            Instance = this;
        }
        /// <summary>
        /// Events that are neither Goal nor Hit are ignored without notice.
        /// </summary>
        public void AddEvent(GameEvent gameEvent)
        {
            if (gameEvent is Goal)
            {
                var goal = (Goal)gameEvent;
                m_Goals.Add(goal);
                if (OnGoalScored != null)
                {
                    OnGoalScored(goal);
                }

            }
            else if (gameEvent is Hit)
            {
                var hit = (Hit)gameEvent;
                m_Hits.Add(hit);
                if (OnHit != null)
                {
                    OnHit(hit);
                }
            }
        }

        public void Reset()
        {
            // New lists replace the old ones, so references taken earlier through Goals or Hits
            // keep their old contents.
            m_Goals = new List<Goal>();
            m_Hits = new List<Hit>();
            if (OnReset != null)
            {
                OnReset();
            }
        }

        public void Faceoff()
        {
            if (OnFaceoff != null)
            {
                OnFaceoff();
            }
        }
    }


    public class Goal : GameEvent
    {
        /// <summary>
        /// Scorer and the assists are player numbers; the Player fields are room player ids of the
        /// controlling humans.
        /// </summary>
        public readonly int Scorer;
        public readonly int Assist1;
        public readonly int Assist2;
        public readonly int PlayerScorer;
        public readonly int PlayerAssist1;
        public readonly int PlayerAssist2;

        public Goal(HockeyModules.DataModel.ETeam team, int period, TimeSpan timeLeft, int scorer, int assist1, int assist2, int playerScorer, int playerAssist1, int playerAssist2)
            : base(team, period, timeLeft)
        {
            Scorer = scorer;
            Assist1 = assist1;
            Assist2 = assist2;
            PlayerScorer = playerScorer;
            PlayerAssist1 = playerAssist1;
            PlayerAssist2 = playerAssist2;
        }
    }

    public class Hit : GameEvent
    {
        public readonly int Hitter;
        public readonly int Victim;
        public HockeyModules.DataModel.EHitResult Result;

        public Hit(HockeyModules.DataModel.ETeam team, int period, TimeSpan timeleft, int hitter, int victim, HockeyModules.DataModel.EHitResult hitResult)
            : base(team, period, timeleft)
        {
            Hitter = hitter;
            Victim = victim;
            Result = hitResult;
        }
    }
}
