/*
 * Holds the single league row CreateLeague writes: the team name and the season and playoff
 * lengths.
 */
using HockeyModules.DataModel;
using SQLite;

namespace LeagueDb
{
    public class League
    {
        public League() { }

        public string Team { get; set; }

        public int NumWeeksInRegularSeason { get; set; }

        public int NumRoundsInPlayoffs { get; set; }
    }
}
