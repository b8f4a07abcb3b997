using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Frontend;
using HockeyModules.DataModel;
using LeagueDb;
using UnityEngine.UI;

/// <summary>
/// The league: the user's next game, the standings and the latest results. Showing it plays the
/// other teams' games up to the user's next one, filling the playoff rounds as they come.
/// </summary>
public class LeagueScreen : MenuScreen
{
    /// <summary>
    /// The user's next game, null when the user's season is over.
    /// </summary>
    public static LeagueGame NextGame;

    /// <summary>
    /// Best first.
    /// </summary>
    public static List<TeamRecord> TeamStandings = new List<TeamRecord>();

    public Text NextGameText;
    public Text Standings;
    public Text Results;

    public override void OnTransitionIn()
    {
        // The games started from here are league games; the loading screen that creating a league
        // left on goes.
        ServerSettings.IsLeagueGame = true;
        LoadingScreen.Instance.Toggle(false);

        NextGame = null;
        TeamStandings = new List<TeamRecord>();
        Results.text = string.Empty;
        var league = LeagueSaveData.CurrentLeague;
        if (league != null)
        {
            // Read again each time: simulating a game sets its Winner in the database only.
            var games = LeagueSaveData.GetGames().ToList();
            NextGame = LeagueSaveData.GetNextGame();
            LeagueSaveData.SimulateGames(league, ref games, ref NextGame, ref TeamStandings);
            ShowResults();
        }

        NextGameText.text = NextGame == null ? "Season over" : NextGame.AwayTeamName + " at " + NextGame.HomeTeamName;
        Standings.text = string.Join("\n", TeamStandings.Select((x, i) => x.Name + " " + Utils.GetRecordString(i + 1, x.Wins, x.Losses)));
        base.OnTransitionIn();
    }

    /// <summary>
    /// The scores of the latest round that has a game played.
    /// </summary>
    private void ShowResults()
    {
        var played = LeagueSaveData.GetGames().Where(x => x.Winner != null).ToList();
        if (played.Count == 0)
            return;
        var round = LeagueSaveData.GetGamesByRound(played.Max(x => x.RoundId)).Where(x => x.Winner != null);
        Results.text = string.Join("\n", round.Select(game =>
        {
            var score = LeagueSaveData.GetScore(game);
            return game.AwayTeamName + " " + score[ETeam.Away] + " - " + score[ETeam.Home] + " " + game.HomeTeamName;
        }));
    }
}
