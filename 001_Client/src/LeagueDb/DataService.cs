using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HockeyModules.DataModel;
using System.IO;
using SQLite;

namespace LeagueDb
{
    /// <summary>
    /// This class handles the reading and writing to the League database when a league is being played
    /// </summary>
    public class DataService 
    {

        private SQLiteConnection _connection;

        /// <summary>
        /// This instantiates a database connection
        /// </summary>
        public DataService()
        {
            var dbName = "leagueDb.db";
            // The database lives under persistentDataPath because the StreamingAssets copy is
            // treated as a read-only seed; it is copied once on first run and never again, so a
            // later seed change does not reach an existing install.
            var finalPath = string.Format("{0}/{1}", Application.persistentDataPath, dbName);
            if (!File.Exists(finalPath))
            {
                Debug.Log("Database not in Persistent path");
                var loadDb = Application.dataPath + "/StreamingAssets/" + dbName;
                File.Copy(loadDb, finalPath);

                Debug.Log("Database written");
            }

            // Create lets the connection open even if the copy above produced no file; tables are
            // then made by CreateDB.
            _connection = new SQLiteConnection(finalPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create);

            Debug.Log("Final PATH: " + finalPath);
        }

        /// <summary>
        /// This drops the tables in the database (this is called when another league overwrites the current one
        /// </summary>
        public void CreateDB()
        {
            // Every table is dropped and recreated, so starting a league discards all goals,
            // players, teams, games and the previous league row.
            _connection.DropTable<Goal>();
            _connection.CreateTable<Goal>();
            _connection.DropTable<Player>();
            _connection.CreateTable<Player>();
            _connection.DropTable<LeagueTeam>();
            _connection.CreateTable<LeagueTeam>();
            _connection.DropTable<LeagueGame>();
            _connection.CreateTable<LeagueGame>();
            _connection.DropTable<League>();
            _connection.CreateTable<League>();
        }


        /// <summary>
        /// This is called when a team is creating a league to record the data
        /// </summary>
        /// <param name="teamName"></param>
        /// <param name="numGames"></param>
        /// <param name="teams"></param>
        /// <param name="schedule"></param>
        public void CreateLeague(string teamName, int numGames, List<Team> teams, List<LeagueGame> schedule)
        {
            // CreateDB must run first, because the inserts below would otherwise add to the
            // previous league's rows.
            CreateDB();

            // Rounds from numGames on are playoffs: with 10 regular-season weeks and a highest
            // RoundId of 12, the league stores 3 playoff rounds (10, 11, 12). Max throws on an
            // empty schedule.
            var numRounds = schedule.Max(x => x.RoundId);
            _connection.Insert(new League() { Team = teamName, NumWeeksInRegularSeason = numGames, NumRoundsInPlayoffs = numRounds - numGames + 1});

            InsertTeams(teams);

            _connection.InsertAll(schedule);
        }


        /// <summary>
        /// Called afer a game is finished to report the data to the database
        /// </summary>
        /// <param name="gameId"></param>
        /// <param name="goals"></param>
        public void ReportGame(int gameId, List<Goal> goals)
        {
            // Single throws if no game has this Id.
            var game = _connection.Table<LeagueGame>().Single(x => x.Id == gameId);
            // A tie in goals makes the away team the winner, because only a strictly greater home
            // count picks the home team.
            game.Winner = goals.Count(x => x.ScorerTeam == game.HomeTeamName) > goals.Count(x => x.ScorerTeam == game.AwayTeamName)
                ? game.HomeTeamName : game.AwayTeamName;

            // Goals arrive without a game id; they are stamped here so GetScore can find them by
            // GameId.
            foreach (var goal in goals)
            {
                goal.GameId = gameId;
            }

            _connection.Update(game);
            _connection.InsertAll(goals);
        }

        /// <summary>
        /// This method creates the records for the league teams and players in the database
        /// </summary>
        /// <param name="teams"></param>
        private void InsertTeams(List<Team> teams)
        {
            var teamList = new List<LeagueTeam>();
            var playerList = new List<Player>();
            foreach(var team in teams)
            {
                teamList.Add(new LeagueTeam()
                {
                    Name = team.Name,
                    PrimaryColorR = team.PrimaryColor.Red,
                    PrimaryColorG = team.PrimaryColor.Green,
                    PrimaryColorB = team.PrimaryColor.Blue,
                    SecondaryColorR = team.SecondaryColor.Red,
                    SecondaryColorG = team.SecondaryColor.Green,
                    SecondaryColorB = team.SecondaryColor.Blue,
                    TertiaryColorR = team.TertiaryColor.Red,
                    TertiaryColorG = team.TertiaryColor.Green,
                    TertiaryColorB = team.TertiaryColor.Blue
                });
                // Each team gets exactly one generated player per ERole value, which
                // GetPlayerByRole relies on through Single.
                foreach( var i in Enum.GetValues(typeof(ERole))
)                {
                    var name = NameGenerator.GetName();
                    playerList.Add(new Player()
                    {
                        FirstName = name.FirstName,
                        LastName = name.LastName,
                        Role = (ERole)i,
                        TeamName = team.Name
                    });
                }
            }
            // Teams are inserted before players, though nothing here enforces a link between
            // TeamName and a team row.
            _connection.InsertAll(teamList);
            _connection.InsertAll(playerList);
        }

        /// <summary>
        ///  This method loads all teams from the database and instanitiates them for the league page
        /// </summary>
        /// <returns></returns>
        public List<Team> LoadAllTeams()
        {
            List<Team> teamList = new List<Team>();
            foreach(var teamRecord in _connection.Table<LeagueTeam>())
            {
                Team team = new Team(teamRecord.Name,
                    new TeamColor(teamRecord.PrimaryColorR, teamRecord.PrimaryColorG, teamRecord.PrimaryColorB),
                    new TeamColor(teamRecord.SecondaryColorR, teamRecord.SecondaryColorG, teamRecord.SecondaryColorB),
                    new TeamColor(teamRecord.TertiaryColorR, teamRecord.TertiaryColorG, teamRecord.TertiaryColorB));

                teamList.Add(team);
            }

            return teamList;
        }

        /// <summary>
        /// This method gets the league from the database
        /// </summary>
        /// <returns></returns>
        public League GetLeague()
        {
            // SingleOrDefault returns null before any league exists and throws if more than one
            // League row is present.
            return _connection.Table<League>().SingleOrDefault();
        }

        /// <summary>
        /// This method gets all of the teams from the database
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LeagueTeam> GetLeagueTeams()
        {
            return _connection.Table<LeagueTeam>();
        }

        /// <summary>
        /// This method gets all of the players in the league from the database
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Player> GetLeaguePlayers()
        {
            return _connection.Table<Player>();
        }

        /// <summary>
        /// This method gets the number of wins for a team in the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public int GetNumWins(string teamName)
        {
            return _connection.Table<LeagueGame>().Count(x => x.Winner == teamName);
        }

        /// <summary>
        /// This method gets the number of losses for a team from the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public int GetNumLosses(string teamName)
        {
            // An unplayed game has a null Winner; in SQL a comparison with null is not true, so
            // scheduled games count as no loss (counted in memory they would).
            return _connection.Table<LeagueGame>().Count(x => (x.HomeTeamName == teamName || x.AwayTeamName == teamName) && x.Winner != teamName);
        }

        /// <summary>
        /// This method gets the number of goals for for a team from the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public int GetGoalsFor(string teamName)
        {
            return _connection.Table<Goal>().Count(x => x.ScorerTeam == teamName);
        }

        /// <summary>
        /// This method gets the number of games players for a team from the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public int GetGamesPlayed(string teamName)
        {
            // A game counts as played only once ReportGame has set Winner.
            return _connection.Table<LeagueGame>().Count(x => (x.HomeTeamName == teamName || x.AwayTeamName == teamName) && x.Winner != null);
        }

        /// <summary>
        /// This method gets the number of goals agaisnt for a team from the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public int GetGoalsAgainst(string teamName)
        {
            return _connection.Table<Goal>().Count(x => x.AgaisntTeam == teamName);
        }

        /// <summary>
        /// This method gets the number of goals scored by a player from the database
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public int GetGoalsScored(int playerId)
        {
            return _connection.Table<Goal>().Count(x => x.ScorerId == playerId);
        }

        /// <summary>
        /// This method gets the number of assists by a player from the database
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public int GetAssists(int playerId)
        {
            // A goal in which the player is both primary and secondary assist counts once.
            return _connection.Table<Goal>().Count(x => x.PrimaryAssistId == playerId || x.SecondaryAssistId == playerId);
        }

        /// <summary>
        /// This method gets a specific player from the database
        /// </summary>
        /// <param name="teamName"></param>
        /// <param name="role"></param>
        /// <returns></returns>
        public Player GetPlayerByRole(string teamName, ERole role)
        {
            // Single throws when the team has no player in that role or has more than one.
            return _connection.Table<Player>().Single(x => x.TeamName == teamName && x.Role == role);
        }

        /// <summary>
        /// This method gets a list of players from the database base on a team name
        /// </summary>
        /// <param name="teamName"></param>
        /// <returns></returns>
        public IEnumerable<Player> GetPlayersByTeam(string teamName)
        {
            return _connection.Table<Player>().Where(x => x.TeamName == teamName);
        }

        /// <summary>
        /// This method gets the current round from the database
        /// </summary>
        /// <returns></returns>
        public int GetRound()
        {
            // The current round is the lowest round that still has an unplayed game; Min throws
            // once every game has a winner.
            return _connection.Table<LeagueGame>().Where(x => x.Winner == null).Min(y => y.RoundId);
        }


        /// <summary>
        /// This method gets the next unplayed game for a team from the database
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public LeagueGame GetNextUnplayedGame(string team)
        {
            try
            {
                // Aggregate keeps the game with the lowest RoundId and throws
                // InvalidOperationException on an empty sequence, which the catch turns into null.
                return _connection.Table<LeagueGame>().Where(x =>
                    x.Winner == null &&
                    (x.HomeTeamName == team || x.AwayTeamName == team))
                    .Aggregate((curMin, y) => curMin == null || y.RoundId < curMin.RoundId ? y : curMin);
            }
            catch(InvalidOperationException)
            {
                //cannot iterate through linq operations on an empty enumerable so if the game is over this catches the error
                return null;
            }
        }

        /// <summary>
        /// This method gets games from the database by round
        /// </summary>
        /// <param name="round"></param>
        /// <returns></returns>
        public IEnumerable<LeagueGame> GetGamesByRound(int round)
        {
            return _connection.Table<LeagueGame>().Where(x => x.RoundId == round);
        }

        /// <summary>
        /// This method gets the score of a game from the database
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public Dictionary<ETeam, int> GetScore(LeagueGame game)
        {
            var team1Score = 0;
            var team2Score = 0;
            foreach(var goal in _connection.Table<Goal>().Where(x => x.GameId == game.Id))
            {
                // Goals credited to neither team's name are ignored.
                if(goal.ScorerTeam == game.HomeTeamName)
                {
                    team1Score++;
                }
                else if(goal.ScorerTeam == game.AwayTeamName)
                {
                    team2Score++;
                }
            }
            return new Dictionary<ETeam, int>()
            {
                {ETeam.Home, team1Score },
                {ETeam.Away, team2Score }
            };
        }

        /// <summary>
        /// This method gets a game from the database by round
        /// </summary>
        /// <param name="teamName"></param>
        /// <param name="round"></param>
        /// <returns></returns>
        public LeagueGame GetGameByRound(string teamName, int round)
        {
            // SingleOrDefault returns null for a bye round and throws if the team appears in two
            // games that round.
            return _connection.Table<LeagueGame>().Where(x => x.RoundId == round).SingleOrDefault(y => y.HomeTeamName == teamName || y.AwayTeamName == teamName);
        }

        /// <summary>
        /// This retrieves all games ordered by ID
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LeagueGame> GetGames()
        {
            return _connection.Table<LeagueGame>().OrderBy(x => x.Id);
        }

        /// <summary>
        /// This updates a table with new values
        /// </summary>
        /// <param name="games"></param>
        public void UpdateGames(IEnumerable<LeagueGame> games)
        {
            _connection.UpdateAll(games);
        }

        /// <summary>
        /// This retrieves the game that is the last of the season by round
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public LeagueGame GetLastGameOfSeason(string team)
        {
            // The highest-round game wins ties by keeping the later one; Aggregate throws if the
            // team has no games.
            return _connection.Table<LeagueGame>().Where(z => z.HomeTeamName == team || z.AwayTeamName == team)
                .Aggregate((x, y) => x.RoundId > y.RoundId ? x : y);
        }
    }
}
