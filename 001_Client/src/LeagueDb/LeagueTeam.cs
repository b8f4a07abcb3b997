/*
 * Stores a team's name and its three colors as separate red, green and blue float columns, which
 * the service copies from and rebuilds into Team objects.
 */
using HockeyModules.DataModel;
using SQLite;
using UnityEngine;

namespace LeagueDb
{
    public class LeagueTeam
    {
        public LeagueTeam() { }

        /// <summary>
        /// Players, games and goals refer to teams by this name, so names must be unique.
        /// </summary>
        [PrimaryKey()]
        public string Name { get; set; }

        public float PrimaryColorR { get; set; }

        public float PrimaryColorG { get; set; }

        public float PrimaryColorB { get; set; }

        public float SecondaryColorR { get; set; }

        public float SecondaryColorG { get; set; }

        public float SecondaryColorB { get; set; }

        public float TertiaryColorR { get; set; }

        public float TertiaryColorG { get; set; }

        public float TertiaryColorB { get; set; }
    }
}
