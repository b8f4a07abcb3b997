/*
 * Writes the result of the league game just played into the league database. CaptureGame takes
 * LeagueScreen.NextGame and refuses it when it is missing or already decided. It then sets the
 * winner from the cached score, turns each cached goal event into a Goal with league player ids,
 * and hands the list to LeagueSaveData.ReportGame.
 */
using System.Collections.Generic;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using UnityEngine;
using LeagueDb;

public class GameReporter
{
    public static void CaptureGame()
    {
        LeagueDb.LeagueGame game = LeagueScreen.NextGame;
        if (game == null)
        {
            Debug.LogWarning("no game to capture.");
            return;
        }

        if (game.Winner != null)
        {
            Debug.LogWarning("Tried to report game that already had a winner - gameId: " + game.Id);
            return;
        }

        // Only a strictly greater home score gives the home team the win; an equal score gives the
        // win to the away team.
        game.Winner = ClientApi.Cache.HomeScore > ClientApi.Cache.AwayScore ? game.HomeTeamName : game.AwayTeamName;
        List<Goal> goals = new List<Goal>();
        foreach (GoalEvent goalEvent in ClientApi.Cache.Goals)
        {
            Goal g = new Goal();

            // ETeam.Home maps to the home team; any other value maps to the away team.
            g.ScorerTeam = goalEvent.Scorer.Team == ETeam.Home ? game.HomeTeamName : game.AwayTeamName;
            g.AgaisntTeam = g.ScorerTeam == game.AwayTeamName ? game.HomeTeamName : game.AwayTeamName;

            if (goalEvent.Scorer != null)
                g.ScorerId = LeagueSaveData.GetPlayerByRole(g.ScorerTeam, goalEvent.Scorer.Role).Id;
            else
                g.ScorerId = -1;

            // Players are looked up by role on the scoring team, and -1 marks a missing assist.
            if (goalEvent.Assist1 != null)
                g.PrimaryAssistId = LeagueSaveData.GetPlayerByRole(g.ScorerTeam, goalEvent.Assist1.Role).Id;
            else
                g.PrimaryAssistId = -1;

            if (goalEvent.Assist2 != null)
                g.SecondaryAssistId = LeagueSaveData.GetPlayerByRole(g.ScorerTeam, goalEvent.Assist2.Role).Id;
            else
                g.SecondaryAssistId = -1;

            goals.Add(g);

        }

        LeagueSaveData.ReportGame(game.Id, goals);

    }
}
