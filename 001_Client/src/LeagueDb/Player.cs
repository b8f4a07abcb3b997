/*
 * A generated player row, one per role for each team, linked to its team by name; the service
 * looks players up by team and role.
 */
using HockeyModules.DataModel;
using SQLite;
using UnityEngine;

namespace LeagueDb
{
    public class Player
    {
        public Player() { }

        [PrimaryKey(), AutoIncrement()]
        public int Id { get; set; }

        [Indexed()]
        public string TeamName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public ERole Role { get; set; }

        public string GetFullName()
        {
            return FirstName + " " + LastName;
        }

    }
}
