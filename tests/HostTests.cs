using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Client;
using Client.Frontend;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The programs' starts through the host's scenes: the dedicated server (the host in batch mode, a
/// process of its own) and a quick match hosted from the client's front end.
/// </summary>
public class HostTests
{
    [Fact]
    public void TheDedicatedServerListensAndIsListedByTheMasterServer()
    {
        using (var server = new JoinTests.DedicatedServer())
        {
            // Named in server_settings.json, and registered from the game port it listens on.
            Assert.Equal("Dedicated Hockey Server", server.Name);
            Assert.Equal(14242, server.External.Port);
        }
    }

    [Fact]
    public void AQuickMatchFromTheFrontEndHostsTheGameAndJoinsItAsAdminWithTheGameUI()
    {
        // Left by a league game: the main menu makes the next game a quick match.
        ServerSettings.IsLeagueGame = true;

        var home = StartQuickMatch(false);

        // Connected to the game the Server scene hosts, initialised, admin, the game's menu open.
        Assert.True(ClientApi.Connected);
        Assert.Equal(home, ClientApi.Cache.Teams[ETeam.Home].Name);
        Assert.False(ClientApi.Cache.AIEnabled);
        Assert.False(PopupManager.Instance.Dialog.gameObject.activeSelf);
        LeaveMatch();
    }

    /// <summary>
    /// A start of the program (the boot scene) up to its main menu, its data kept in a folder.
    /// </summary>
    internal static void Start(string data)
    {
        PlayerLoop.Reset();
        Rewired.ReInput.Reset();
        Application.persistentDataPath = data;
        // The front end loads the teams and settings at the program's first visit.
        typeof(FrontEndManager).GetField("m_Started", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Host.Program.RegisterScenes();
        SceneManager.LoadScene("Boot");
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<MainMenuScreen>() != null && !LoadingScreen.Instance.Overlay.activeSelf, 10));
    }

    /// <summary>
    /// A start, then a private quick match from the front end (the second team at home): connected to
    /// it as admin with the game's menu open. Gives the home team's name.
    /// </summary>
    internal static string StartQuickMatch(bool ai)
    {
        ServerSettings.IsAdmin = false;
        Start(Path.Combine(Path.GetTempPath(), "hockey-" + Guid.NewGuid()));

        var quickMatch = UnityEngine.Object.FindObjectsOfType<Button>().Single(x => x.name == "QuickMatch");
        quickMatch.onClick.Invoke();
        var screen = UnityEngine.Object.FindObjectOfType<CreateServerScreen>();
        screen.HomeSelect.CycleValue(1);
        if (!ai)
            screen.AIToggle.CycleValue(1);
        screen.GameVisibility.CycleValue(2);
        var home = screen.HomeTeamName.text;
        screen.ClickStart();
        Assert.True(Run(() => ServerSettings.IsAdmin && UnityEngine.Object.FindObjectOfType<PlayerListView>() != null, 20));
        return home;
    }

    /// <summary>
    /// Every way out of a game loads the front end, which ends the game and its server.
    /// </summary>
    internal static void LeaveMatch()
    {
        LoadingScreen.Instance.LoadScene("Frontend");
        Assert.True(Run(() => UnityEngine.Object.FindObjectOfType<MainMenuScreen>() != null && !LoadingScreen.Instance.Overlay.activeSelf, 5));
        Directory.Delete(Application.persistentDataPath, true);
        // An open game menu held back pad input; the next tests' clients send theirs.
        ClientApi.SendingInputs = true;
    }

    internal static bool Run(Func<bool> until, double seconds)
    {
        return PlayerLoop.Run(until, TimeSpan.FromSeconds(seconds));
    }
}
