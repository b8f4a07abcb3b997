/*
 * One row per scored goal; game scores, team goal totals and player goal and assist counts are all
 * found by counting these rows.
 */
using UnityEngine;
using SQLite;

namespace LeagueDb
{
    public class Goal
    {
        public Goal() { }

        [PrimaryKey(), AutoIncrement()]
        public int Id { get; set; }

        /// <summary>
        /// ReportGame sets this before inserting.
        /// </summary>
        [Indexed()]
        public int GameId { get; set; }

        [Indexed()]
        public string ScorerTeam { get; set; }

        [Indexed()]
        public string AgaisntTeam { get; set; }

        [Indexed()]
        public int ScorerId { get; set; }

        public int PrimaryAssistId { get; set; }

        public int SecondaryAssistId { get; set; }
    }
}
