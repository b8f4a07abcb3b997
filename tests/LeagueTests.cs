using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client;
using Client.Frontend;
using Game;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HostTests;

/// <summary>
/// Teams and the league (jobs 18, 19) from the front end the host boots into, by its buttons and
/// controls, on a temporary persistentDataPath.
/// </summary>
public class LeagueTests : IDisposable
{
    private readonly string m_Data = Path.Combine(Path.GetTempPath(), "hockey-league-" + Guid.NewGuid().ToString("N"));

    public LeagueTests()
    {
        FreshProgram();
        HostTests.Start(m_Data);
    }

    [Fact]
    public void TeamsAreCreatedEditedSavedAndLoaded()
    {
        // No teams.json yet: the default teams are written.
        Click("Teams");
        var teams = Find<ManageTeamsScreen>();
        Assert.True(File.Exists(Path.Combine(m_Data, "teams", "teams.json")));
        Assert.Equal(6, teams.TeamSelect.Options.Count);

        Click("New");
        var create = Find<CreateTeamScreen>();
        create.TeamName.text = "The Comets";
        create.Pickers[0].PickColor(Color.red);
        create.Pickers[2].PickColor(Color.blue);
        Assert.Equal(Color.red, teams.Banner.GetSwapColor(SwapIndex.Primary));
        Click("Save");
        Assert.True(teams.gameObject.activeSelf);
        Assert.Contains("The Comets", teams.TeamSelect.Options);

        teams.TeamSelect.SetOption("The Comets");
        Click("Edit");
        Assert.False(create.TeamName.interactable);
        Assert.Equal(Color.red, create.Pickers[0].CurrentColor);
        create.Pickers[1].PickColor(Color.green);
        Click("Save");

        // The next start of the program reads them from teams.json.
        FreshProgram();
        Assert.Equal(7, TeamSaveData.Teams.Count);
        Assert.Equal(new[] { Color.red, Color.green, Color.blue }, TeamSaveData.Teams["The Comets"].Colors.Select(x => x.ToUnityColor()));
    }

    [Fact]
    public void TheTeamListKeepsAtLeastTwoTeams()
    {
        Click("Teams");
        for (int i = 0; i < 5; i++)
            Click("Delete");
        FreshProgram();
        Assert.Equal(2, TeamSaveData.Teams.Count);

        // A file with fewer teams is taken as broken: the defaults replace it.
        File.WriteAllText(Path.Combine(m_Data, "teams", "teams.json"), JsonConvert.SerializeObject(TeamSaveData.Teams.Take(1).ToDictionary(x => x.Key, x => x.Value)));
        FreshProgram();
        Assert.Equal(6, TeamSaveData.Teams.Count);
    }

    [Fact]
    public void ALeagueIsCreatedWithItsSchedule()
    {
        // With no league yet, there is no next game, and the League button leads to making one.
        Assert.Null(LeagueSaveData.GetNextGame());
        Click("League");
        Assert.NotNull(Find<CreateLeagueScreen>());
        Click("Back");
        var screen = CreateLeagueOf("The Heat", "4", "5 Weeks");

        Assert.True(File.Exists(Path.Combine(m_Data, "leagueDb.db")));
        var league = LeagueSaveData.CurrentLeague;
        Assert.Equal("The Heat", league.Team);
        Assert.Equal(5, league.NumWeeksInRegularSeason);
        Assert.Equal(2, league.NumRoundsInPlayoffs);
        var teams = LeagueSaveData.GetTeams().Keys.OrderBy(x => x).ToList();
        Assert.Equal(4, teams.Count);
        Assert.Contains("The Heat", teams);
        Assert.All(teams, x => Assert.Equal(4, LeagueSaveData.GetPlayersByTeam(x).Count));

        // Each week every team plays once, against a new opponent in the first three; the
        // semifinals and the final wait for their teams.
        var games = LeagueSaveData.GetGames().ToList();
        for (int week = 0; week < 5; week++)
            Assert.Equal(teams, games.Where(x => x.RoundId == week).SelectMany(x => new[] { x.HomeTeamName, x.AwayTeamName }).OrderBy(x => x));
        Assert.Equal(6, games.Where(x => x.RoundId < 3).Select(x => string.Join("/", new[] { x.HomeTeamName, x.AwayTeamName }.OrderBy(y => y))).Distinct().Count());
        Assert.Equal(new[] { 2, 1 }, games.Where(x => x.RoundId >= 5).GroupBy(x => x.RoundId).Select(x => x.Count(y => y.HomeTeamName == null)));

        Assert.Equal(0, LeagueScreen.NextGame.RoundId);
        Assert.Contains("The Heat", screen.NextGameText.text);
        Assert.False(LoadingScreen.Instance.Overlay.activeSelf);
    }

    [Fact]
    public void ASimulatedRoundChangesTheStandings()
    {
        var screen = CreateLeagueOf("The Heat", "4", "5 Weeks");
        Assert.Equal(0, Heat().Wins + Heat().Losses);

        Click("NextGame");
        Assert.Equal(LeagueScreen.NextGame.HomeTeamName, Find<CreateLeagueGameScreen>().HomeTeamName.text);
        Click("Simulate");
        Click("Button1");

        // Back on the league screen, week one played; the games still to come are no losses.
        Assert.False(PopupManager.Instance.Dialog.gameObject.activeSelf);
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal(1, LeagueScreen.NextGame.RoundId);
        Assert.Equal(1, Heat().Wins + Heat().Losses);
        var played = LeagueSaveData.GetGames().Count(x => x.Winner != null);
        Assert.True(LeagueSaveData.GetGames().Where(x => x.RoundId == 0).All(x => x.Winner != null));
        Assert.Equal(played, LeagueScreen.TeamStandings.Sum(x => x.Wins));
        Assert.Equal(played, LeagueScreen.TeamStandings.Sum(x => x.Losses));
        Assert.Contains("The Heat #", screen.Standings.text);
    }

    [Fact]
    public void TheSeasonEndsWithPlayoffsOfTheLeadersThenTheWinners()
    {
        var screen = CreateLeagueOf("The Heat", "4", "5 Weeks");
        for (int i = 0; i < 7 && LeagueScreen.NextGame != null; i++)
        {
            Click("NextGame");
            Click("Simulate");
            Click("Button1");
        }

        Assert.Equal("Season over", screen.NextGameText.text);
        var games = LeagueSaveData.GetGames().ToList();
        Assert.True(games.All(x => x.Winner != null));
        // The semifinals' home teams won the most in the season's five weeks.
        Func<string, int> wins = team => games.Count(x => x.RoundId < 5 && x.Winner == team);
        var semis = games.Where(x => x.RoundId == 5).ToList();
        var final = games.Single(x => x.RoundId == 6);
        Assert.True(semis.Min(x => wins(x.HomeTeamName)) >= semis.Max(x => wins(x.AwayTeamName)));
        Assert.Equal(semis.Select(x => x.Winner), new[] { final.HomeTeamName, final.AwayTeamName });
    }

    [Fact]
    public void ALeagueGameIsPlayedWithTheLeaguesRostersAndReportedWithItsGoals()
    {
        CreateLeagueOf("The Heat", "2", "5 Weeks");
        var game = LeagueScreen.NextGame;
        Click("NextGame");
        Click("Start");

        // The Server scene hosts the league's teams with their rosters; the client joins it.
        Assert.True(Run(() => ServerSettings.IsAdmin && Find<PlayerListView>() != null, 20));
        var cache = ClientApi.Cache;
        Assert.Equal(game.HomeTeamName, cache.Teams[ETeam.Home].Name);
        var roster = LeagueSaveData.GetPlayersByTeam(game.AwayTeamName);
        Assert.All(cache.HockeyPlayers[ETeam.Away], x => Assert.Equal(roster[x.Role], x.Name));

        // The player closes the game's menu to play. Three goals in the third period, whose clock
        // runs out: the game is over.
        Press("UIStart");
        Assert.Null(Find<PlayerListView>());
        var home = cache.HockeyPlayers[ETeam.Home];
        var away = cache.HockeyPlayers[ETeam.Away];
        var controller = Controller();
        controller.Events.AddEvent(new Goal(ETeam.Home, 3, TimeSpan.Zero, home[0].Number, -1, -1, -1, -1, -1));
        controller.Events.AddEvent(new Goal(ETeam.Away, 3, TimeSpan.Zero, away[1].Number, away[2].Number, -1, -1, -1, -1));
        controller.Events.AddEvent(new Goal(ETeam.Home, 3, TimeSpan.Zero, home[1].Number, home[0].Number, -1, -1, -1, -1));
        Assert.True(Run(() => cache.Goals.Count == 3, 5));
        controller.Model.GameClock.Period = 3;
        controller.Model.GameClock.Reset(TimeSpan.Zero);
        var view = Find<EndOfGameView>();
        Assert.True(Run(() => view.ViewRoot.activeSelf, 5));

        Assert.Equal(game.HomeTeamName, LeagueSaveData.GetGames().Single(x => x.Id == game.Id).Winner);
        var lines = LeagueSaveData.GetPlayerStatLines(LeagueSaveData.GetTeams());
        Func<string, HockeyPlayer, PlayerStatLineData> line = (team, player) => lines.Single(x => x.Team == team && x.Role == player.Role.ToString());
        Assert.Equal(new[] { 1, 1 }, new[] { line(game.HomeTeamName, home[0]).Goals, line(game.HomeTeamName, home[0]).Assists });
        Assert.Equal(1, line(game.HomeTeamName, home[1]).Goals);
        Assert.Equal(new[] { 1, 1 }, new[] { line(game.AwayTeamName, away[1]).Goals, line(game.AwayTeamName, away[2]).Assists });

        // Start, then Exit: back on the league screen, whose standings show it.
        Press("UIStart");
        Click("Button1");
        Assert.True(Run(() => Find<LeagueScreen>() != null && !LoadingScreen.Instance.Overlay.activeSelf, 5));
        Assert.Equal(1, LeagueScreen.TeamStandings.Single(x => x.Name == game.HomeTeamName).Wins);
        Assert.Contains(game.AwayTeamName + " 1 - 2 " + game.HomeTeamName, Find<LeagueScreen>().Results.text);
        Click("Back");
        Assert.NotNull(Find<MainMenuScreen>());
    }

    public void Dispose()
    {
        // A game left running by a failed test ends, as leaving it would end it.
        if (Find<Server>() != null)
            UnityEngine.Object.DestroyImmediate(Find<Server>().gameObject);
        ClientApi.Disconnect();
        ServerSettings.IsLeagueGame = false;
        PlayerLoop.Reset();
        FreshProgram();
        Directory.Delete(m_Data, true);
    }

    private LeagueScreen CreateLeagueOf(string team, string numTeams, string weeks)
    {
        Click("NewLeague");
        var screen = Find<CreateLeagueScreen>();
        screen.TeamSelect.SetOption(team);
        screen.NumTeams.SetOption(numTeams);
        screen.NumWeeks.SetOption(weeks);
        Click("Create");
        Assert.True(Run(() => Find<LeagueScreen>() != null, 20));
        return Find<LeagueScreen>();
    }

    private static TeamRecord Heat()
    {
        return LeagueScreen.TeamStandings.Single(x => x.Name == "The Heat");
    }

    private static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The shown button of that name.
    /// </summary>
    private static void Click(string name)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().Single(x => x.name == name).onClick.Invoke();
    }

    /// <summary>
    /// A press of the first pad's button, seen for a frame.
    /// </summary>
    private static void Press(string action)
    {
        Rewired.ReInput.players.GetPlayer(0).SetButton(action, true);
        PlayerLoop.Step();
        Rewired.ReInput.players.GetPlayer(0).SetButton(action, false);
    }


    /// <summary>
    /// The game the Server scene's GameServer plays.
    /// </summary>
    private static GameController Controller()
    {
        var server = Private(Find<Server>(), "m_Server");
        return (GameController)Private(Private(server, "m_Room"), "GameController");
    }

    private static object Private(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// As at the program's start: the save data classes keep their folder, teams and database once
    /// used.
    /// </summary>
    private static void FreshProgram()
    {
        var db = Static(typeof(LeagueSaveData), "__Db");
        if (db.GetValue(null) != null)
            ((IDisposable)Private(db.GetValue(null), "_connection")).Dispose();
        db.SetValue(null, null);
        Static(typeof(TeamSaveData), "__sdp").SetValue(null, null);
        Static(typeof(TeamSaveData), "m_Teams").SetValue(null, new Dictionary<string, Team>());
    }

    private static FieldInfo Static(Type type, string name)
    {
        return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
    }
}
