/*
 * Holds the game state as plain public fields: a clock, per-team skater lists, two goalies, two
 * nets, a puck and an AI switch. Default fills each team with four numbered skaters and turns AI
 * on. Empty leaves both rosters empty and AI off. GameClock counts down from a stopwatch, and Team
 * bundles a name with three colours.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace HockeyModules.DataModel
{
    public class GameModel
    {
        public GameModel()
        {

        }

        /// <summary>
        /// Jersey numbers run 1-4 for home and 5-8 for away, so no two skaters share a number.
        /// Neither factory assigns Teams, so it stays null.
        /// </summary>
        public static GameModel Default()
        {
            var homePlayers = new List<HockeyPlayer>()
            {
                new HockeyPlayer("Center man", ETeam.Home, ERole.Center, 1),
                new HockeyPlayer("Right wing", ETeam.Home, ERole.Right, 2),
                new HockeyPlayer("Left Defence", ETeam.Home, ERole.LeftDefense, 3),
                new HockeyPlayer("Right Defense", ETeam.Home, ERole.RightDefense, 4),
            };

            var awayPlayers = new List<HockeyPlayer>()
            {
                new HockeyPlayer("Center man", ETeam.Away, ERole.Center, 5),
                new HockeyPlayer("Right wing", ETeam.Away, ERole.Right, 6),
                new HockeyPlayer("Left Defence", ETeam.Away, ERole.LeftDefense, 7),
                new HockeyPlayer("Right Defense", ETeam.Away, ERole.RightDefense, 8)
            };

            var puck = new Puck();
            var clock = new GameClock();
            var players = new Dictionary<ETeam, List<HockeyPlayer>>() { { ETeam.Home, homePlayers }, { ETeam.Away, awayPlayers } };
            var gameModel = new GameModel()
            {
                GameClock = clock,
                AwayGoalie = new Goalie() { Team = ETeam.Away },
                HomeGoalie = new Goalie() { Team = ETeam.Home },
                Players = players,
                Puck = puck,
                m_PeriodLengthTicks = TimeSpan.FromSeconds(5.0f).Ticks,
                HomeNet = new Net(),
                AwayNet = new Net(),
                AIEnabled = true
            };

            return gameModel;
        }

        public static GameModel Empty()
        {
            Dictionary<ETeam, List<HockeyPlayer>> players = new Dictionary<ETeam, List<HockeyPlayer>>()
            {
                {ETeam.Home, new List<HockeyPlayer>()},
                {ETeam.Away, new List<HockeyPlayer>()},
            };

            // AIEnabled is not set here, so it keeps its default of false.
            return new GameModel()
            {
                GameClock = new GameClock(),
                AwayGoalie = new Goalie() { Team = ETeam.Away },
                HomeGoalie = new Goalie() { Team =  ETeam.Home },
                Players = players,
                Puck = new Puck(),
                m_PeriodLengthTicks = TimeSpan.FromSeconds(5.0f).Ticks,
                HomeNet = new Net(),
                AwayNet = new Net()
            };
        }

        public GameClock GameClock;
        public Dictionary<ETeam, Team> Teams;
        public Dictionary<ETeam, List<HockeyPlayer>> Players;
        public Goalie HomeGoalie;
        public Goalie AwayGoalie;
        public Puck Puck;
        public Net HomeNet;
        public Net AwayNet;
        public bool AIEnabled;

        /// <summary>
        /// Being private, the period length can only be set by this class's factory initializers.
        /// Five seconds is stored as 50,000,000 ticks, which PeriodLength turns back into a
        /// TimeSpan.
        /// </summary>
        private long m_PeriodLengthTicks { get; set; }

        public TimeSpan PeriodLength()
        {
            return TimeSpan.FromTicks(m_PeriodLengthTicks);
        }

    }

    /// <summary>
    /// Counts down from a set length. Call Reset with the length, then Start; Stop pauses without
    /// losing elapsed time.
    /// </summary>
    public class GameClock
    {
        public GameClock()
        {
            m_LengthOfTimer = TimeSpan.Zero;
            m_StopWatch = new Stopwatch();
        }

        public void Start()
        {
            m_StopWatch.Start();
        }

        public void Stop()
        {
            m_StopWatch.Stop();
        }

        /// <summary>
        /// Stopwatch.Reset also stops the watch and zeroes elapsed time, so Start must be called
        /// again after each Reset.
        /// </summary>
        public void Reset(TimeSpan lengthOfTimer)
        {
            m_LengthOfTimer = lengthOfTimer;

            m_StopWatch.Reset();
        }

        public TimeSpan TimeLeft
        {
            get { return m_TimeLeft; }
        }

        /// <summary>
        /// The result is not clamped. After Reset(5 s) and 7 s elapsed it gives -2 s. Before any
        /// Reset the length is zero, so any running time reads negative.
        /// </summary>
        private TimeSpan m_TimeLeft
        {
            get { return m_LengthOfTimer - m_StopWatch.Elapsed; }
        }

        private TimeSpan m_LengthOfTimer;
        private Stopwatch m_StopWatch;
        /// <summary>
        /// None of the clock's own methods read or change Period.
        /// </summary>
        public int Period;
    }

    public class Team
    {
        public Team(string name, TeamColor primaryColor, TeamColor secondaryColor, TeamColor tertiaryColor)
        {
            Name = name;

            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
            TertiaryColor = tertiaryColor;
        }

        /// <summary>
        /// Builds a new list on each read, in primary, secondary, tertiary order, so changing the
        /// list does not change the team.
        /// </summary>
        public List<TeamColor> Colors
        {
            get { return new List<TeamColor>() { PrimaryColor, SecondaryColor, TertiaryColor }; }

        }

        public readonly string Name;
        public readonly TeamColor PrimaryColor;
        public readonly TeamColor SecondaryColor;
        public readonly TeamColor TertiaryColor;
    }
}
