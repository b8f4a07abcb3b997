/*
 * Gives the rest of the client static access to the league database through one lazily created
 * DataService. Most members forward to it unchanged. CreateLeague picks the teams and builds the
 * schedule through ScheduleGenerator, and the simulation calls pass the same DataService to
 * SeasonSimulator. GetStandings and GetPlayerStatLines assemble display rows from many per-team
 * and per-player queries, returned as the immutable TeamRecord and PlayerStatLineData rows.
 */
using System.Collections.Generic;
using System.Linq;
using HockeyModules.DataModel;
using UnityEngine;
using LeagueDb;

public class LeagueSaveData
{
    static DataService __Db;
    /// <summary>
    /// Created on first use and then shared by all callers, including SeasonSimulator.
    /// </summary>
    static DataService m_Db
    {
        get
        {
            if (__Db == null)
                __Db = new DataService();
            return __Db;
        }
    }

    /// <summary>
    /// Any exception from the read is logged and turned into null, so callers must check for null
    /// rather than catch.
    /// </summary>
    public static League CurrentLeague
    {
        get
        {
            try
            {
                return m_Db.GetLeague();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.Message);
                return null;
            }
        }
    }

    public static Dictionary<string, Team> GetTeams()
    {
        return LoadTeams();
    }

    /// <summary>
    /// The user's team is always first in the list and the rest are drawn at random. Example: with
    /// 9 stored teams and maxTeams 12, the limit is clamped to 9, then cut to 8 to stay even,
    /// giving the user's team plus 7 shuffled others. A maxTeams below 2 leaves only the user's
    /// team, and GenerateGames then rejects the odd count. teamName must be a key of
    /// TeamSaveData.Teams, or the first lookup throws.
    /// </summary>
    public static void CreateLeague(string teamName, int maxTeams, int numGames)
    {

        //  put user selected team as the first team and then select the rest randomly until maxTeams
        List<Team> teams = new List<Team>();
        teams.Add(TeamSaveData.Teams[teamName]);

        // remove user selected team from the team list
        List<Team> otherTeams = TeamSaveData.Teams.Values.Where(x => x.Name != teamName).ToList();

        // Shuffle the teams for randomness
        otherTeams.Shuffle();

        if (maxTeams > TeamSaveData.Teams.Count)
            maxTeams = TeamSaveData.Teams.Count;

        // make sure number of teams is even, if not subtract one team from list
        if ((maxTeams % 2) != 0)
            maxTeams -= 1;

        // maxTeams - 1 because the user's team is already in the list.
        teams.AddRange(otherTeams.Take(maxTeams - 1));

        // save the league
        m_Db.CreateLeague(teamName,
            numGames, 
            teams, 
            ScheduleGenerator.GenerateGames(teams.Select(x => x.Name).ToList(), numGames));
    }

    internal static void DeleteLeague()
    {
        m_Db.CreateDB();
    }

    internal static Dictionary<ETeam, int> GetScore(LeagueGame game)
    {
        return m_Db.GetScore(game);
    }

    internal static IEnumerable<LeagueGame> GetGamesByRound(int round)
    {
        return m_Db.GetGamesByRound(round);
    }

    internal static IEnumerable<LeagueTeam> GetLeagueTeams()
    {
        return m_Db.GetLeagueTeams();
    }

    internal static int GetNumWins(string name)
    {
        return m_Db.GetNumWins(name);
    }

    internal static int GetGoalsFor(string name)
    {
        return m_Db.GetGoalsFor(name);
    }

    internal static int GetGoalsAgainst(string name)
    {
        return m_Db.GetGoalsAgainst(name);
    }

    internal static int GetNumLosses(string name)
    {
        return m_Db.GetNumLosses(name);
    }

    /// <summary>
    /// Returns a list of player names by role for the specified team
    /// </summary>
    /// <param name="teamName">Name of the team</param>
    /// <returns>A dictionary of Role/PlayerName pairs</returns>
    public static Dictionary<ERole, string> GetPlayersByTeam(string teamName)
    {
        // ToDictionary throws if the team has two players with the same role.
        return m_Db.GetPlayersByTeam(teamName).ToDictionary(x => x.Role, y => y.GetFullName());

    }

    public static Player GetPlayerByRole(string teamName, ERole role)
    {
        return m_Db.GetPlayerByRole(teamName, role);
    }

    /// <summary>
    /// Reports the goals of the game to the database
    /// </summary>
    /// <param name="gameId">GameId</param>
    /// <param name="goals">Goals scored in the game</param>
    public static void ReportGame(int gameId, List<Goal> goals)
    {
         m_Db.ReportGame(gameId, goals);
    }

    internal static IEnumerable<Player> GetLeaguePlayers()
    {
        return m_Db.GetLeaguePlayers();
    }

    private static Dictionary<string, Team> LoadTeams()
    {
        // Keyed by team name; duplicate names make ToDictionary throw.
        return m_Db.LoadAllTeams().ToDictionary(x => x.Name, x => x);
    }   

    internal static int GetGoalsScored(int id)
    {
        return m_Db.GetGoalsScored(id);
    }

    internal static int GetAssists(int id)
    {
        return m_Db.GetAssists(id);
    }

    internal static int GetGamesPlayed(string teamName)
    {
        return m_Db.GetGamesPlayed(teamName);
    }

    public static int GetRound() {
        return m_Db.GetRound();
    }

    public static LeagueGame GetNextGame()
    {
        // CurrentLeague is null when the league cannot be read; there is then no next game.
        var league = CurrentLeague;
        return league == null ? null : m_Db.GetNextUnplayedGame(league.Team);
    }

    /// <summary>
    /// A shortcut method for the db object GetGames()
    /// </summary>
    public static IEnumerable<LeagueGame> GetGames()
    {
        return m_Db.GetGames();
    }
    
    /// <summary>
    /// Hands the shared DataService to SeasonSimulator, which replaces the ref arguments with the
    /// refreshed next game and standings.
    /// </summary>
    internal static void SimulateGames(League league,
                                       ref List<LeagueGame> games,
                                       ref LeagueGame nextGame,
                                       ref List<TeamRecord> standings)
    {

        SeasonSimulator.SimulateGames(m_Db, league, ref games, ref nextGame, ref standings);

    } // end of method

    internal static void SimulateGame(LeagueGame game)
    {
        SeasonSimulator.SimulateGame(m_Db, game);
 
    }

    /// <summary>
    /// Builds one record per team returned by GetTeams, with four queries each. It then ranks by
    /// wins, then goal differential, then goals for. Example: two teams on 5 wins and +3
    /// differential are split by goals for, 10 ahead of 8. Full ties keep GetTeams order because
    /// LINQ ordering is stable.
    /// </summary>
    public static List<TeamRecord> GetStandings()
    {
        var list = new List<TeamRecord>();

        var teams = GetTeams();
        foreach (var key in teams.Keys) {
            int wins = GetNumWins(key);
            int losses = GetNumLosses(key);
            int goalsFor = GetGoalsFor(key);
            int goalsAgainst = GetGoalsAgainst(key);
            list.Add(new TeamRecord(key, wins, losses, goalsFor, goalsAgainst));
        }

        return list.OrderByDescending(x => x.Wins)
            .ThenByDescending(y => y.GoalDifferential)
            .ThenByDescending(z => z.GoalsFor)
            .ToList();
    }

    /// <summary>
    /// teams must contain every league player's team name, or the color lookup throws
    /// KeyNotFoundException. Games played is the team's count, used for every player on it.
    /// </summary>
    public static List<PlayerStatLineData> GetPlayerStatLines(Dictionary<string, Team> teams)
    {
        var list = new List<PlayerStatLineData>();

        foreach (var player in GetLeaguePlayers()) {
            string playerName = player.GetFullName();
            string teamName = player.TeamName;
            int goals = GetGoalsScored(player.Id);
            int assists = GetAssists(player.Id);
            int gamesPlayed = GetGamesPlayed(player.TeamName);
            Color[] teamColors = new Color[] { teams[teamName].PrimaryColor.ToUnityColor(), teams[teamName].SecondaryColor.ToUnityColor() };
            var stat = new PlayerStatLineData(playerName, teamColors, teamName, player.Role.ToString(), gamesPlayed, goals, assists);
            list.Add(stat);
        }

        return list;

    } // end of method

    public static LeagueGame LastRound(string team) {
        return m_Db.GetLastGameOfSeason(team);
    }

} // end LeagueSaveData class

/// <summary>
/// GamesPlayed is derived as wins plus losses; there is no count for ties.
/// </summary>
public class TeamRecord
{
    public readonly string Name;
    public readonly int Wins;
    public readonly int Losses;
    public readonly int GoalsFor;
    public readonly int GoalsAgainst;

    public TeamRecord(string name, int wins, int losses, int goalsFor, int goalsAgainst)
    {
        Name = name;
        Wins = wins;
        Losses = losses;
        GoalsFor = goalsFor;
        GoalsAgainst = goalsAgainst;
    }

    public int GamesPlayed { get { return Wins + Losses; } }
    public int GoalDifferential { get { return GoalsFor - GoalsAgainst; } }
}

/// <summary>
/// Points is derived as goals plus assists, so 2 goals and 3 assists give 5.
/// </summary>
public class PlayerStatLineData
{
    public readonly string Name;
    public readonly Color[] Colors;
    public readonly string Team;
    public readonly string Role;
    public readonly int GamesPlayed;
    public readonly int Goals;
    public readonly int Assists;

    public PlayerStatLineData(string name, Color[] colors, string team, string role, int gamesPlayed, int goals, int assists)
    {
        Name = name;
        Colors = colors;
        Team = team;
        Role = role;
        GamesPlayed = gamesPlayed;
        Goals = goals;
        Assists = assists;
    }

    public int Points
    {
        get { return Goals + Assists; }
    }
}
