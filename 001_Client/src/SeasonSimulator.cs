/*
 * Advances a league by simulating every game without the user's team, up to the user's next
 * unplayed game. SimulateGames walks the games in list order and fills each playoff round's blank
 * team names the first time it meets them. The first playoff round is filled from the standings
 * and later rounds from the previous round's winners. SimulateGame draws a non-tied score plus
 * random scorers and assists and stores them through DataService.ReportGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LeagueDb;

public class SeasonSimulator
{

    public static void SimulateGames(DataService db,
                                     League league,
                                     ref List<LeagueGame> games,
                                     ref LeagueGame nextGame,
                                     ref List<TeamRecord> standings)
    {
        string team = league.Team;
        int regularSeasonLength = league.NumWeeksInRegularSeason;
        foreach (var game in games)
        {
            var curRound = game.RoundId;
            // This is where the playoff series get populated
            // 0 indexing means first super-round is numRegSeasonDays.
            // currentRound will only inc by 1 in between super-rounds
            if (curRound >= regularSeasonLength) {

                // nothing previous round to advance to from then it doesnt need to be done
                if (String.IsNullOrEmpty(game.AwayTeamName) || String.IsNullOrEmpty(game.HomeTeamName)) {

                    // gamesInRound holds the same objects as games, so filling them here also
                    // fills the later games of this round, and this branch runs once per round.
                    List<LeagueGame> gamesInRound = games.Where(x => x.RoundId == curRound).ToList();
                    standings = LeagueSaveData.GetStandings();
                    List<string> teamNames = new List<string>();
           
                    // Load the leaders for playoffs
                    if (curRound == regularSeasonLength) 
                        teamNames = standings.Take(gamesInRound.Count * 2).Select(x => x.Name).ToList();
                    else
                        teamNames = LeagueSaveData.GetGamesByRound(curRound - 1).Select(x => x.Winner).ToList();
           
                    // Decide seeding scheme and add in the winners from prev round (or the leaders)
                    var matchups = CreateMatchups(teamNames);
                    for (int i = 0; i < matchups.Count; i++) {
                        gamesInRound[i].HomeTeamName = matchups[i].HomeTeam;
                        gamesInRound[i].AwayTeamName = matchups[i].AwayTeam;
                    }

                    db.UpdateGames(gamesInRound);
                    // Re-read because the filled round can contain the user's next game.
                    nextGame = db.GetNextUnplayedGame(team);
                }
            }

            // Sim all games preceeding next game
            if (nextGame != null && game.Id == nextGame.Id) {
                break;
            }

            // Skips decided games, unfilled playoff slots and any game with the user's team.
            bool shouldSimulate = game.Winner == null
                && !String.IsNullOrEmpty(game.HomeTeamName)
                && !String.IsNullOrEmpty(game.AwayTeamName)
                && game.HomeTeamName != team
                && game.AwayTeamName != team;
           
            if (shouldSimulate)
                SimulateGame(db, game);
        }

        standings = LeagueSaveData.GetStandings();

    } // end of method

    static System.Random s_Random = new System.Random();

    public static void SimulateGame(DataService db, LeagueGame leagueGame)
    {
        string homeTeamName = leagueGame.HomeTeamName;
        string awayTeamName = leagueGame.AwayTeamName;

        // Getting players for each team
        List<Player> homePlayerList = db.GetPlayersByTeam(homeTeamName).ToList();
        List<Player> awayPlayerList = db.GetPlayersByTeam(awayTeamName).ToList();

        // Determine goals randomly
        var random = s_Random;
        // HorizontalBellCurve returns values in [0, 1) clustered near 0.5, so goals run from 0 to
        // 8 and most often near 4. Convert.ToInt32 rounds to nearest even on a half: 0.5625 * 8 =
        // 4.5 gives 4.
        int homeGoals = Convert.ToInt32((HorizontalBellCurve(random) * 8));
        int awayGoals = Convert.ToInt32((HorizontalBellCurve(random) * 8));
        // Only the away total is redrawn until it differs, so every simulated game has a winner.
        while (homeGoals == awayGoals) {
            awayGoals = Convert.ToInt32((HorizontalBellCurve(random) * 8));
        }

        // home team - generate goal events
        List<Goal> goals = new List<Goal>();
        for (int i = 0; i < homeGoals; i++) {
            var scorerId = homePlayerList[random.Next(homePlayerList.Count)].Id;
            var assistId = homePlayerList[random.Next(homePlayerList.Count)].Id;
            // The assist must be a different player id, so this loop needs a team with at least
            // two players.
            while (scorerId == assistId) {
                assistId = homePlayerList[random.Next(homePlayerList.Count)].Id;
            }
            // SecondaryAssistId -1 marks no second assist, the same marker GameReporter uses.
            goals.Add(new Goal { AgaisntTeam = awayTeamName, ScorerTeam = homeTeamName, ScorerId = scorerId, PrimaryAssistId = assistId, SecondaryAssistId = -1 });
        }

        // away
        for (int i = 0; i < awayGoals; i++) {
            var scorerId = awayPlayerList[random.Next(awayPlayerList.Count)].Id;
            var assistId = awayPlayerList[random.Next(awayPlayerList.Count)].Id;
            while (scorerId == assistId) {
                assistId = awayPlayerList[random.Next(awayPlayerList.Count)].Id;
            }
            goals.Add(new Goal { AgaisntTeam = homeTeamName, ScorerTeam = awayTeamName, ScorerId = scorerId, PrimaryAssistId = assistId, SecondaryAssistId = -1 });
        }

        db.ReportGame(leagueGame.Id, goals);
    
    } // end of method

    /// <summary>
    /// Throws unless there is exactly one game per pair of teams; for example, 8 teams need 4
    /// games.
    /// </summary>
    private static void PopulatePlayoffRound(List<string> teams, List<LeagueGame> games)
    {
        if (games.Count != teams.Count / 2) {
            throw new ArgumentException("Invalid teams/games setup for playoff round. Received " + teams.Count + " teams and " + games.Count + " games");
        }
    }

    /// <summary>
    /// 2u - 1 lies in [-1, 1), and cubing pulls values toward zero before the shift back to [0, 1).
    /// Example: u = 0.75 gives 0.5 cubed = 0.125, then 1.125 / 2 = 0.5625.
    /// </summary>
    private static double HorizontalBellCurve(System.Random rnd)
    {
        return (System.Math.Pow(2.0 * rnd.NextDouble() - 1, 3) + 1) / 2.0;
    }

    class Matchup 
    {
        public string HomeTeam;
        public string AwayTeam;
    };

    /// <summary>
    /// Pairs the list from the outer ends inward, first against last: [A, B, C, D] gives A home to
    /// D and B home to C. With an odd count, the middle team gets no game.
    /// </summary>
    private static List<Matchup> CreateMatchups(List<string> teams) 
    {
        int i = 0;
        int j = teams.Count - 1;
        var matchups = new List<Matchup>();
        for (; i < j; i++, j--) {
            matchups.Add(new Matchup { HomeTeam = teams[i], AwayTeam = teams[j] });
        }
        return matchups;
    }

}
