/*
 * One scheduled game between two teams in a numbered round; Winner stays null until ReportGame
 * stores a team name, and null marks unplayed games.
 */
using HockeyModules.DataModel;
using SQLite;
using UnityEngine;

namespace LeagueDb
{
    public class LeagueGame
    {
        public LeagueGame() { }

        [PrimaryKey(), AutoIncrement()]
        public int Id { get; set; }

        [Indexed()]
        public int RoundId { get; set; }

        [Indexed()]
        public string HomeTeamName { get; set; }

        [Indexed()]
        public string Winner { get; set; }

        [Indexed()]
        public string AwayTeamName { get; set; }
    }
}
