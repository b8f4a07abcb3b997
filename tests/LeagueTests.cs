using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Client;
using Client.Frontend;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Teams and the league (jobs 18, 19) through the front end's screens, built here with the fields
/// and events the Frontend scene wires, on a temporary persistentDataPath.
/// </summary>
public class LeagueTests : IDisposable
{
    private const int ManageTeams = 1, CreateTeam = 2, CreateLeague = 3, League = 7, LeagueGame = 8;

    private class Listener : MonoBehaviour
    {
        private void Update() { ClientApi.Listen(); }
    }

    private readonly string m_Data = Path.Combine(Path.GetTempPath(), "hockey-league-" + Guid.NewGuid().ToString("N"));
    private MenuScreenManager m_Menu;
    private ManageTeamsScreen m_Teams;
    private CreateTeamScreen m_CreateTeam;
    private CreateLeagueScreen m_CreateLeague;
    private LeagueScreen m_League;
    private CreateLeagueGameScreen m_LeagueGame;
    private ModalDialog m_Dialog;
    private Server m_Server;

    public LeagueTests()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = m_Data;
        FreshProgram();

        var boot = Root("Boot");
        var loading = boot.AddComponent<LoadingScreen>();
        loading.Overlay = Child(boot, "Overlay");
        loading.ControllerMsg = Child(boot, "ControllerMsg");
        m_Dialog = Add<ModalDialog>(boot);
        m_Dialog.Title = Add<Text>(m_Dialog);
        m_Dialog.Message = Add<Text>(m_Dialog);
        m_Dialog.ButtonLabels = new[] { Add<Text>(m_Dialog), Add<Text>(m_Dialog) };
        m_Dialog.gameObject.SetActive(false);
        boot.AddComponent<PopupManager>().Dialog = m_Dialog;
        boot.AddComponent<EventSystem>();

        var menu = Root("Menu");
        var main = Add<MenuScreen>(menu);
        m_Teams = Add<ManageTeamsScreen>(menu);
        m_Teams.Banner = Add<ColorSwapDemo>(m_Teams);
        m_Teams.TeamSelect = Cycle(m_Teams, m_Teams.SelectTeam);
        m_Teams.CreateTeamScreenIndex = CreateTeam;
        m_CreateTeam = Add<CreateTeamScreen>(menu);
        m_CreateTeam.Pickers = new[] { Add<ColorPicker>(m_CreateTeam), Add<ColorPicker>(m_CreateTeam), Add<ColorPicker>(m_CreateTeam) };
        m_CreateTeam.TeamName = Add<InputField>(m_CreateTeam);
        m_CreateTeam.Graphic = Child(m_CreateTeam.gameObject, "Graphic");
        m_CreateLeague = Add<CreateLeagueScreen>(menu);
        m_CreateLeague.TeamIcon = Add<ColorSwapDemo>(m_CreateLeague);
        m_CreateLeague.Graphic = Add<Animator>(m_CreateLeague).gameObject;
        m_CreateLeague.TeamSelect = Cycle(m_CreateLeague, m_CreateLeague.SelectTeam);
        m_CreateLeague.NumTeams = Cycle(m_CreateLeague, m_CreateLeague.SelectNumTeams);
        m_CreateLeague.NumWeeks = Cycle(m_CreateLeague, m_CreateLeague.SetNumWeeks, "10 Weeks", "2 Weeks", "1 Week");
        m_League = Add<LeagueScreen>(menu);
        m_League.NextGameText = Add<Text>(m_League);
        m_League.Standings = Add<Text>(m_League);
        m_League.Results = Add<Text>(m_League);
        m_LeagueGame = Add<CreateLeagueGameScreen>(menu);
        m_LeagueGame.HomeIcon = Add<ColorSwapDemo>(m_LeagueGame);
        m_LeagueGame.AwayIcon = Add<ColorSwapDemo>(m_LeagueGame);
        m_LeagueGame.GameVisibility = Cycle(m_LeagueGame, m_LeagueGame.OnSetServerPublic, "Private", "Friends Only", "Public");
        m_LeagueGame.Difficulty = Cycle(m_LeagueGame, m_LeagueGame.OnSetDifficulty, "Easy", "Normal");
        m_LeagueGame.Graphics = new[] { Add<Animator>(m_LeagueGame).gameObject, Add<Animator>(m_LeagueGame).gameObject };
        m_LeagueGame.GameName = Add<InputField>(m_LeagueGame);
        m_LeagueGame.HomeTeamName = Add<Text>(m_LeagueGame);
        m_LeagueGame.AwayTeamName = Add<Text>(m_LeagueGame);
        m_LeagueGame.HomeTeamRecord = Add<Text>(m_LeagueGame);
        m_LeagueGame.AwayTeamRecord = Add<Text>(m_LeagueGame);
        m_Menu = menu.AddComponent<MenuScreenManager>();
        m_Menu.Screens = new[] { main, m_Teams, m_CreateTeam, m_CreateLeague, main, main, main, m_League, m_LeagueGame };
        boot.SetActive(true);
        menu.SetActive(true);
    }

    [Fact]
    public void TeamsAreCreatedEditedSavedAndLoaded()
    {
        // No teams.json yet: the default teams are written.
        m_Menu.Transition(ManageTeams);
        Assert.True(File.Exists(Path.Combine(m_Data, "teams", "teams.json")));
        Assert.Equal(6, m_Teams.TeamSelect.Options.Count);

        m_Teams.NewTeam();
        m_CreateTeam.TeamName.text = "The Comets";
        m_CreateTeam.Pickers[0].PickColor(Color.red);
        m_CreateTeam.Pickers[2].PickColor(Color.blue);
        Assert.Equal(Color.red, m_Teams.Banner.GetSwapColor(SwapIndex.Primary));
        m_CreateTeam.OnSaveTeam();
        Assert.True(m_Teams.gameObject.activeSelf);
        Assert.Contains("The Comets", m_Teams.TeamSelect.Options);

        m_Teams.TeamSelect.SetOption("The Comets");
        m_Teams.EditTeam();
        Assert.False(m_CreateTeam.TeamName.interactable);
        Assert.Equal(Color.red, m_CreateTeam.Pickers[0].CurrentColor);
        m_CreateTeam.Pickers[1].PickColor(Color.green);
        m_CreateTeam.OnSaveTeam();

        // The next start of the program reads them from teams.json.
        FreshProgram();
        Assert.Equal(7, TeamSaveData.Teams.Count);
        Assert.Equal(new[] { Color.red, Color.green, Color.blue }, TeamSaveData.Teams["The Comets"].Colors.Select(x => x.ToUnityColor()));
    }

    [Fact]
    public void TheTeamListKeepsAtLeastTwoTeams()
    {
        m_Menu.Transition(ManageTeams);
        for (int i = 0; i < 5; i++)
            m_Teams.DeleteTeam();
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
        CreateLeagueOf("The Heat", "4", "2 Weeks");

        Assert.True(File.Exists(Path.Combine(m_Data, "leagueDb.db")));
        var league = LeagueSaveData.CurrentLeague;
        Assert.Equal("The Heat", league.Team);
        Assert.Equal(2, league.NumWeeksInRegularSeason);
        Assert.Equal(2, league.NumRoundsInPlayoffs);
        var teams = LeagueSaveData.GetTeams().Keys.OrderBy(x => x).ToList();
        Assert.Equal(4, teams.Count);
        Assert.Contains("The Heat", teams);
        Assert.All(teams, x => Assert.Equal(4, LeagueSaveData.GetPlayersByTeam(x).Count));

        // Each week every team plays once, against a new opponent; the semifinals and the final wait
        // for their teams.
        var games = LeagueSaveData.GetGames().ToList();
        for (int week = 0; week < 2; week++)
            Assert.Equal(teams, games.Where(x => x.RoundId == week).SelectMany(x => new[] { x.HomeTeamName, x.AwayTeamName }).OrderBy(x => x));
        Assert.Equal(4, games.Where(x => x.RoundId < 2).Select(x => string.Join("/", new[] { x.HomeTeamName, x.AwayTeamName }.OrderBy(y => y))).Distinct().Count());
        Assert.Equal(new[] { 2, 1 }, games.Where(x => x.RoundId >= 2).GroupBy(x => x.RoundId).Select(x => x.Count(y => y.HomeTeamName == null)));

        Assert.Equal(0, LeagueScreen.NextGame.RoundId);
        Assert.Contains("The Heat", m_League.NextGameText.text);
        Assert.False(LoadingScreen.Instance.Overlay.activeSelf);
    }

    [Fact]
    public void ASimulatedRoundChangesTheStandings()
    {
        CreateLeagueOf("The Heat", "4", "2 Weeks");
        Assert.Equal(0, Heat().Wins + Heat().Losses);

        m_Menu.Transition(LeagueGame);
        Assert.Equal(LeagueScreen.NextGame.HomeTeamName, m_LeagueGame.HomeTeamName.text);
        m_LeagueGame.SimulateGame();
        m_Dialog.Press(0);

        // Back on the league screen, week one played; the games still to come are no losses.
        Assert.False(m_Dialog.gameObject.activeSelf);
        Assert.True(m_League.gameObject.activeSelf);
        Assert.Equal(1, LeagueScreen.NextGame.RoundId);
        Assert.Equal(1, Heat().Wins + Heat().Losses);
        var played = LeagueSaveData.GetGames().Count(x => x.Winner != null);
        Assert.True(LeagueSaveData.GetGames().Where(x => x.RoundId == 0).All(x => x.Winner != null));
        Assert.Equal(played, LeagueScreen.TeamStandings.Sum(x => x.Wins));
        Assert.Equal(played, LeagueScreen.TeamStandings.Sum(x => x.Losses));
        Assert.Contains("The Heat #", m_League.Standings.text);
    }

    [Fact]
    public void TheSeasonEndsWithPlayoffsOfTheLeadersThenTheWinners()
    {
        CreateLeagueOf("The Heat", "4", "1 Week");
        for (int i = 0; i < 3 && LeagueScreen.NextGame != null; i++)
        {
            m_Menu.Transition(LeagueGame);
            m_LeagueGame.SimulateGame();
            m_Dialog.Press(0);
        }

        Assert.Equal("Season over", m_League.NextGameText.text);
        var games = LeagueSaveData.GetGames().ToList();
        Assert.True(games.All(x => x.Winner != null));
        var semis = games.Where(x => x.RoundId == 1).ToList();
        var final = games.Single(x => x.RoundId == 2);
        Assert.Equal(games.Where(x => x.RoundId == 0).Select(x => x.Winner).OrderBy(x => x), semis.Select(x => x.HomeTeamName).OrderBy(x => x));
        Assert.Equal(semis.Select(x => x.Winner), new[] { final.HomeTeamName, final.AwayTeamName });
    }

    [Fact]
    public void AReportedLeagueGameIsStoredWithItsGoals()
    {
        CreateLeagueOf("The Heat", "2", "1 Week");
        m_Menu.Transition(LeagueGame);
        var game = LeagueScreen.NextGame;

        // The match starts as the screen's ClickStart has it: the Server scene, then the client.
        Host.Program.RegisterScenes();
        SceneManager.LoadScene("Server", LoadSceneMode.Additive);
        PlayerLoop.Step();
        m_Server = UnityEngine.Object.FindObjectOfType<Server>() ?? new GameObject("Server").AddComponent<Server>();
        PlayerLoop.Step();
        var client = new GameObject("Client").AddComponent<Listener>();
        client.StartCoroutine(ClientApi.Connect("Ann", ServerSettings.CurrentServer, new IPEndPoint(IPAddress.Loopback, 0), null, true));
        Assert.True(PlayerLoop.Run(() => ClientApi.Cache != null && ClientApi.Cache.GameState != null, TimeSpan.FromSeconds(15)));

        // The league's teams with their rosters.
        var cache = ClientApi.Cache;
        Assert.Equal(game.HomeTeamName, cache.Teams[ETeam.Home].Name);
        var roster = LeagueSaveData.GetPlayersByTeam(game.AwayTeamName);
        Assert.All(cache.HockeyPlayers[ETeam.Away], x => Assert.Equal(roster[x.Role], x.Name));

        var home = cache.HockeyPlayers[ETeam.Home];
        var away = cache.HockeyPlayers[ETeam.Away];
        Game.GameEvents.Instance.AddEvent(new Game.Goal(ETeam.Home, 1, TimeSpan.Zero, home[0].Number, -1, -1, -1, -1, -1));
        Game.GameEvents.Instance.AddEvent(new Game.Goal(ETeam.Away, 2, TimeSpan.Zero, away[1].Number, away[2].Number, -1, -1, -1, -1));
        Game.GameEvents.Instance.AddEvent(new Game.Goal(ETeam.Home, 3, TimeSpan.Zero, home[1].Number, home[0].Number, -1, -1, -1, -1));
        Assert.True(PlayerLoop.Run(() => cache.Goals.Count == 3, TimeSpan.FromSeconds(5)));
        GameReporter.CaptureGame();

        Assert.Equal(game.HomeTeamName, LeagueSaveData.GetGames().Single(x => x.Id == game.Id).Winner);
        var lines = LeagueSaveData.GetPlayerStatLines(LeagueSaveData.GetTeams());
        Func<string, HockeyPlayer, PlayerStatLineData> line = (team, player) => lines.Single(x => x.Team == team && x.Role == player.Role.ToString());
        Assert.Equal(new[] { 1, 1 }, new[] { line(game.HomeTeamName, home[0]).Goals, line(game.HomeTeamName, home[0]).Assists });
        Assert.Equal(1, line(game.HomeTeamName, home[1]).Goals);
        Assert.Equal(new[] { 1, 1 }, new[] { line(game.AwayTeamName, away[1]).Goals, line(game.AwayTeamName, away[2]).Assists });

        // Back on the league screen, the standings show it.
        m_Menu.Back();
        Assert.Equal(1, LeagueScreen.TeamStandings.Single(x => x.Name == game.HomeTeamName).Wins);
        Assert.Contains(game.AwayTeamName + " 1 - 2 " + game.HomeTeamName, m_League.Results.text);
    }

    public void Dispose()
    {
        if (m_Server != null)
        {
            ClientApi.Disconnect();
            UnityEngine.Object.DestroyImmediate(m_Server.gameObject);
        }
        ServerSettings.IsLeagueGame = false;
        PlayerLoop.Reset();
        FreshProgram();
        Directory.Delete(m_Data, true);
    }

    private void CreateLeagueOf(string team, string numTeams, string weeks)
    {
        m_Menu.Transition(CreateLeague);
        m_CreateLeague.TeamSelect.SetOption(team);
        m_CreateLeague.NumTeams.SetOption(numTeams);
        m_CreateLeague.NumWeeks.SetOption(weeks);
        m_CreateLeague.CreateLeague();
        Assert.True(PlayerLoop.Run(() => m_League.gameObject.activeSelf, TimeSpan.FromSeconds(20)));
    }

    private static TeamRecord Heat()
    {
        return LeagueScreen.TeamStandings.Single(x => x.Name == "The Heat");
    }

    /// <summary>
    /// As at the program's start: the save data classes keep their folder, teams and database once
    /// used.
    /// </summary>
    private static void FreshProgram()
    {
        var db = Static(typeof(LeagueSaveData), "__Db");
        if (db.GetValue(null) != null)
            ((IDisposable)db.FieldType.GetField("_connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(db.GetValue(null))).Dispose();
        db.SetValue(null, null);
        Static(typeof(TeamSaveData), "__sdp").SetValue(null, null);
        Static(typeof(TeamSaveData), "m_Teams").SetValue(null, new Dictionary<string, Team>());
    }

    private static FieldInfo Static(Type type, string name)
    {
        return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
    }

    /// <summary>
    /// Built inactive, so every script wakes with its fields set, as in a loaded scene.
    /// </summary>
    private static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static T Add<T>(GameObject parent) where T : Component
    {
        return Child(parent, typeof(T).Name).AddComponent<T>();
    }

    private static T Add<T>(Component parent) where T : Component
    {
        return Add<T>(parent.gameObject);
    }

    private static CycleOption Cycle(Component screen, UnityAction<string> handler, params string[] options)
    {
        var cycle = Add<CycleOption>(screen);
        cycle.CurrentOption = cycle.gameObject.AddComponent<Text>();
        cycle.Options = options.ToList();
        cycle.onValueChanged = new CycleOption.OnValueChangedEvent();
        cycle.onValueChanged.AddListener(handler);
        return cycle;
    }
}
