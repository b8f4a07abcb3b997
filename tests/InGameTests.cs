/*
 * Drives a quick match hosted from the front end by running the real player loop frame by frame.
 * Each test starts one with HostTests.StartQuickMatch, then acts through Rewired players, UI
 * buttons or raw packets sent by remote peers. It then waits on the client cache, the scene's
 * views, or the server's GameController, which is reached by reflection. Run makes every collected
 * peer listen on each frame, so their packets are handled while the host runs. Dispose loads the
 * front end if a Server remains, stops the peers, sets each ClientSettings field back to 1,
 * deletes a temporary data folder and resets Rewired, so each test begins from the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Client;
using Client.Frontend;
using Game;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking;
using HockeyModules.Networking.Dtos;
using HockeyModules.Networking.Interfaces;
using ReInput = Rewired.ReInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// In a quick match hosted from the front end (HostTests): pads (set on the Rewired stand-in) at the
/// game's menu and on the ice, the game's views, the end of the game, settings and the admin list.
/// Other clients are Loopback's peers.
/// </summary>
public class InGameTests : Loopback
{
    /// <summary>
    /// Filled by ConnectRemote once a peer has authenticated; Run makes each one listen every
    /// frame, and Dispose stops their clients.
    /// </summary>
    private readonly List<Peer> m_Peers = new List<Peer>();

    private static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    private static Button Button(string name)
    {
        // Single throws when no button, or more than one, carries the name, so a missing or
        // duplicated button fails the test at this call.
        return Object.FindObjectsOfType<Button>().Single(x => x.name == name);
    }

    private static object Field(object target, string name)
    {
        // Reads a private instance field by name; GetField gives null for an unknown name, so a
        // renamed field surfaces here as a NullReferenceException.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// The match the Server scene's GameServer plays.
    /// </summary>
    private static GameController Game
    {
        // Walks the Server component's m_Server, that object's m_Room, then the room's
        // GameController; each read returns the current match, so a test keeps the value for the
        // one game it plays.
        get { return (GameController)Field(Field(Field(Find<Server>(), "m_Server"), "m_Room"), "GameController"); }
    }

    /// <summary>
    /// Frames, the peers listening, until the condition holds.
    /// </summary>
    private bool Run(Func<bool> until, double seconds = 5)
    {
        // The peers listen before the condition is checked on each frame, so a peer's Received
        // list and PlayerId can change while the test waits; five seconds unless the caller gives
        // more.
        return PlayerLoop.Run(() => { m_Peers.ForEach(x => x.Listen()); return until(); }, TimeSpan.FromSeconds(seconds));
    }

    private static void Press(int pad, string action)
    {
        var player = ReInput.players.GetPlayer(pad);
        // The button is held for one stepped frame, then released for another, so the game sees a
        // press and a release; whatever the press does has already run by the time Press returns.
        player.SetButton(action, true);
        PlayerLoop.Step();
        player.SetButton(action, false);
        PlayerLoop.Step();
    }

    /// <summary>
    /// The stick pushed to a side (-1 left, 1 right) at the game's menu, until the pad's player
    /// has changed team, then let go.
    /// </summary>
    private void Move(int pad, float side)
    {
        // Looked up before the push, and kept, so the same cache object shows the team change; the
        // pad must already have joined for its player id to be found.
        var player = ClientApi.Cache.Players[TeamSelectController.GetPlayerIdFromControllerId(pad)];
        var team = player.Team;
        // The axis stays held until the team changes; if it doesn't change within Run's default
        // five seconds, the test fails here.
        ReInput.players.GetPlayer(pad).SetAxis("UIHorizontal", side);
        Assert.True(Run(() => player.Team != team));
        // Released, with one more frame stepped, so a following Move starts from a centred stick;
        // the first test's two left moves in a row each change team once.
        ReInput.players.GetPlayer(pad).SetAxis("UIHorizontal", 0);
        PlayerLoop.Step();
    }

    /// <summary>
    /// A pad joins the room at the game's menu (submit), and a team if a side is given.
    /// </summary>
    private Player Join(int pad, float side = 0)
    {
        Press(pad, "UISubmit");
        // GetPlayerIdFromControllerId gives -1 until the pad's player is in the room.
        Assert.True(Run(() => TeamSelectController.GetPlayerIdFromControllerId(pad) != -1));
        if (side != 0)
            Move(pad, side);
        // With side 0 the player stays in the room without a team, listed under the player list
        // rather than a side, as the first test checks.
        return ClientApi.Cache.Players[TeamSelectController.GetPlayerIdFromControllerId(pad)];
    }

    /// <summary>
    /// Another client in the room, and on a team unless None.
    /// </summary>
    private Peer Remote(string name, ETeam team = ETeam.None)
    {
        var peer = ConnectRemote(name);
        // RequestId 1 for the room join; PlayerId stays 0 until the host answers, which Run waits
        // for.
        Send(peer, EPacketType.JoinRoomRequest, new JoinRoomRequest { RequestId = 1, PlayerName = name });
        Assert.True(Run(() => peer.PlayerId != 0));
        if (team != ETeam.None)
            Send(peer, EPacketType.JoinGameRequest, new JoinGameRequest { RequestId = 2, PlayerId = peer.PlayerId, Team = (int)team });
        return peer;
    }

    private Peer ConnectRemote(string name)
    {
        var peer = new Peer();
        // The connect coroutine runs on the scene's ClientApiTest object, so it only advances
        // while PlayerLoop steps frames; Auth is set once the answer arrives, waited for up to 15
        // seconds.
        Find<ClientApiTest>().StartCoroutine(peer.Connect(name));
        Assert.True(Run(() => peer.Auth != null, 15));
        m_Peers.Add(peer);
        return peer;
    }

    private static void Send(Peer peer, EPacketType type, ISerializable data)
    {
        // ReliableOrdered on one channel keeps Remote's room join ahead of the game join sent
        // right after it.
        peer.Client.SendMessage(new Packet(type, data).Serialize(), EDeliveryMethod.ReliableOrdered, EMessageChannel.Default);
    }

    private static HockeyPlayerViewModel Skater(Player player)
    {
        // Searches both teams' skater lists for the one whose SelectedBy is the player's id; null
        // until the state has one selected, which the drive test waits for.
        return ClientApi.Cache.GameState.Players.SelectMany(x => x.Value).SingleOrDefault(x => x.SelectedBy == player.Id);
    }

    private static Transform Row(string name)
    {
        // Rows are matched by their shown name; the element's parent is the root it sits under, so
        // comparing it with the list's home, away or player-list root tells the side; null when no
        // row has that name.
        return Object.FindObjectsOfType<PlayerListElement>().SingleOrDefault(x => x.Name.text == name)?.transform.parent;
    }

    [Fact]
    public void PadsJoinTheRoomAndTeamsAtTheGameMenuWhichListsEveryPlayerOnTheirSide()
    {
        HostTests.StartQuickMatch(false);
        ServerSettings.Username = "Ann";
        var list = Find<PlayerListView>();
        // Bo joins the away side by packets before any pad joins, so Ann's moves below happen with
        // an opponent listed.
        var bo = Remote("Bo", ETeam.Away);
        Assert.True(Run(() => Row("Bo") == list.AwayRoot));

        // The pad's player takes the name set in ServerSettings.Username just above.
        var ann = Join(0);
        Assert.Equal("Ann", ann.Name);
        Assert.Equal(list.PlayerListRoot, Row("Ann"));
        // From the player list, a push right goes to Home; below, two pushes left go first to
        // Spectator, back in the player list, then to the away list.
        Move(0, 1);
        Assert.Equal(EPlayerTeam.Home, ann.Team);
        Assert.Equal(list.HomeRoot, Row("Ann"));
        // Pad 0 is an XboxGamePad; pad 8, below, is a KeyboardGamePad whose player name gets
        // "(kb)" after the username.
        Assert.IsType<XboxGamePad>(ClientApi.Cache.Inputs[ann.Id]);
        // The remote peer learns of Ann's team through a PlayerJoinedGameDto carrying her id and
        // Home.
        Assert.True(Run(() => bo.Received.OfType<PlayerJoinedGameDto>().Any(x => x.PlayerId == ann.Id && x.Team == (int)ETeam.Home)));
        Move(0, -1);
        Assert.Equal(EPlayerTeam.Spectator, ann.Team);
        Assert.Equal(list.PlayerListRoot, Row("Ann"));
        Move(0, -1);
        Assert.Equal(list.AwayRoot, Row("Ann"));

        var keyboard = Join(8, 1);
        Assert.Equal("Ann(kb)", keyboard.Name);
        Assert.Equal(list.HomeRoot, Row("Ann(kb)"));
        Assert.IsType<KeyboardGamePad>(ClientApi.Cache.Inputs[keyboard.Id]);
        // Bo's disconnect removes his row from the list.
        bo.Client.Disconnect();
        Assert.True(Run(() => Row("Bo") == null));
    }

    [Fact]
    public void PadsDriveTheirSkatersWhileTheGameMenuIsClosedWhichStartOpensAndUIStartCloses()
    {
        HostTests.StartQuickMatch(false);
        // The game menu's object, read from UIController's private m_Menu field.
        var menu = ((MenuScreenManager)Field(Find<UIController>(), "m_Menu")).gameObject;
        // Pad 0 goes to Home and keyboard pad 8 to Away, so both have skaters once the menu
        // closes.
        var pad = Join(0, 1);
        var keyboard = Join(8, -1);
        // UIStart at the open menu closes it, and skater input then flows.
        Press(0, "UIStart");
        Assert.False(menu.activeSelf);
        Assert.True(Run(() => Skater(pad) != null && Skater(keyboard) != null));
        var padStart = Skater(pad).Position;
        var keyboardStart = Skater(keyboard).Position;

        ReInput.players.GetPlayer(0).SetAxis("MoveX", 1);
        ReInput.players.GetPlayer(8).SetAxis("MoveY", 1);
        // Each skater must move more than 2 units along its pushed axis: x for the pad, y for the
        // keyboard.
        Assert.True(Run(() => Skater(pad).Position.x > padStart.x + 2 && Skater(keyboard).Position.y > keyboardStart.y + 2));

        ReInput.players.GetPlayer(0).SetAxis("MoveX", 0);
        // Start on the ice reopens the menu.
        Press(0, "Start");
        Assert.True(menu.activeSelf);
        ReInput.players.GetPlayer(0).SetAxis("MoveX", -1);
        var held = Skater(pad).Position;
        Run(() => false, 1);
        // With left held at the open menu, the skater drifts under 0.5 units in a second of
        // frames, so input is held back while the menu shows.
        Assert.True(Skater(pad).Position.x > held.x - 0.5);
        Press(0, "UIStart");
        Assert.False(menu.activeSelf);
        // Closing the menu lets the still-held left push carry the skater over 2 units.
        Assert.True(Run(() => Skater(pad).Position.x < held.x - 2));
    }

    /// <summary>
    /// Every skater, goalie and the puck drawn where the newest state puts them (skaters a little
    /// above).
    /// </summary>
    private static bool Placed(IEnumerable<HockeyPlayerView> skaters, GoalieView[] goalies, PuckView puck)
    {
        var state = ClientApi.Cache.GameState;
        // Within 0.3 on each axis, after taking above from the view's y: a skater drawn at y 3.5
        // matches a state y of 3.0 with above 0.5.
        Func<Component, Vector, double, bool> at = (view, position, above) => Math.Abs(view.transform.position.x - position.x) < 0.3 && Math.Abs(view.transform.position.y - above - position.y) < 0.3;
        // Skater views are paired with state entries by Team and by Number against Id; goalies[0]
        // is checked against the home goalie and goalies[1] against the away one, so the caller's
        // order must match.
        return skaters.All(x => at(x, state.Players[x.Team].Single(p => p.Id == x.Number).Position, 0.5))
            && at(goalies[0], state.HomeGoalie.Position, 0) && at(goalies[1], state.AwayGoalie.Position, 0) && at(puck, state.Puck.Position, 0);
    }

    [Fact]
    public void TheGameViewsShowTheMatchTheServerPlays()
    {
        HostTests.StartQuickMatch(true);
        ServerSettings.Username = "Ann";
        var camera = Find<CameraFollow>();
        var puck = camera.Target.GetComponent<PuckView>();
        var skaters = Object.FindObjectsOfType<HockeyPlayerView>();
        var goalies = Object.FindObjectsOfType<GoalieView>().OrderBy(x => x.transform.position.x).ToArray();
        // The AI match fills the rink, so every skater view exists before Ann joins.
        Assert.Equal(8, skaters.Length);
        Assert.Equal(2, goalies.Length);
        Assert.Equal(2, Object.FindObjectsOfType<NetView>().Length);
        var pad = new Rewired.Joystick(2);
        // A Rewired joystick is given to player 0 so its vibration can be read when Ann checks.
        ReInput.players.GetPlayer(0).controllers.AddController(pad, false);
        var ann = Join(0, 1);
        Assert.Equal("Ann has joined " + ClientApi.Cache.Teams[ETeam.Home].Name, Find<NotificationView>().Notification.text);
        Press(0, "UIStart");

        // The warmup countdown, started with Ann on the ice, cut short: the first period's faceoff.
        var game = Game;
        // Waiting below 15 seconds shows that the warmup clock runs; it is then cut to 0.1 second
        // and restarted to reach the faceoff.
        Assert.True(Run(() => game.Model.GameClock.TimeLeft < TimeSpan.FromSeconds(15)));
        game.Model.GameClock.Reset(TimeSpan.FromSeconds(0.1));
        game.Model.GameClock.Start();
        var referee = Find<RefereeView>();
        var jumbotron = Find<JumbotronView>();
        Assert.True(Run(() => referee.RefNormal.activeInHierarchy));
        Assert.True(SoundFXManager.instance.Sounds[(int)ESoundEvent.Faceoff].isPlaying);
        Assert.Equal("1st", jumbotron.Period.text);
        Assert.True(Run(() => Placed(skaters, goalies, puck)));
        Assert.True(Run(() => referee.RefDown.activeInHierarchy, 10));
        Assert.True(Run(() => jumbotron.FaceoffRoot.activeSelf, 3));
        Assert.True(Run(() => ClientApi.Cache.GameState.GameState == EGameState.Play, 10));
        // The jumbotron clock must reach 01:59 within two seconds of play starting.
        Assert.True(Run(() => jumbotron.Clock.text == "01:59", 2));

        // Ann checks an opponent beside her skater.
        var physics = game.Physics;
        // Ann's skater on the server, which is moved and shot with directly below.
        var selected = game.Players[ann.Id].Selected;
        physics.Puck.CancelPossession(false);
        // The nearest away skater is put 1 unit to the side of hers.
        var opponent = physics.AwayTeam.OrderBy(p => (p.transform.position - selected.transform.position).magnitude).First();
        opponent.transform.position = selected.transform.position + new Vector3(1, 0);
        ReInput.players.GetPlayer(0).SetButton("Shoot", true);
        // Client views are paired with server skaters by team and Number.
        var hitter = skaters.Single(x => x.Team == ETeam.Home && x.Number == selected.Number);
        var victim = skaters.Single(x => x.Team == ETeam.Away && x.Number == opponent.Number);
        // Shoot stays held until the pad vibrates and the victim's view shows the hit effect.
        Assert.True(Run(() => pad.GetVibration(0) > 0 && victim.ColorSwap.HitEffect));
        ReInput.players.GetPlayer(0).SetButton("Shoot", false);
        Assert.True(hitter.GetComponent<Animator>().GetBool("hitting"));

        // Ann's skater scores from the mouth of the away net.
        physics.Puck.CancelPossession(false);
        // Placed, stopped and given the puck on both sides: the puck's possession and the
        // skater's. It then shoots along +x at strength 1.
        selected.transform.position = new Vector3(26.3f, 0);
        selected.Velocity = Vector.Zero;
        physics.Puck.GainPossession(selected);
        selected.GainPossession(physics.Puck);
        selected.Shoot(new Vector(1, 0), 1);
        Assert.True(Run(() => jumbotron.GoalRoot.activeSelf && SoundFXManager.instance.Sounds[(int)ESoundEvent.Goal].isPlaying));
        Assert.Equal(" Scored by: " + hitter.Name, jumbotron.GoalScorer.text);
        Assert.Equal("1", jumbotron.HomeScore.text);
        // After the goal the camera follows the scorer's view, at the same x.
        Assert.Equal(hitter.transform, camera.Target);
        Assert.Equal(hitter.transform.position.x, camera.transform.position.x);

        Press(0, "DUp");
        Assert.True(Run(() => hitter.SpeechBubble.activeSelf));
        // DUp makes the skater say one of three greetings.
        Assert.Contains(hitter.SpeechText.text, new[] { "Hi!", "Hello!", "Hey there!" });
    }

    [Fact]
    public void AtTheEndOfTheGameTheResultAndBoxScoreShowAndLeavingGoesBackToTheFrontEnd()
    {
        HostTests.StartQuickMatch(true);
        var ann = Join(0, 1);
        Press(0, "UIStart");

        // The third period's last moment, Home a goal up (Ann's skater's).
        var game = Game;
        var clock = game.Model.GameClock;
        // Waiting under 15 seconds ensures the warmup clock is running before it is rewritten.
        Assert.True(Run(() => clock.TimeLeft < TimeSpan.FromSeconds(15)));
        var scorer = game.Players[ann.Id].Selected.Number;
        // Set to the third period, with a Home goal by Ann's skater logged in it; the 0.1 second
        // reset then ends the game.
        clock.Period = 3;
        game.Events.AddEvent(new Goal(ETeam.Home, 3, clock.TimeLeft, scorer, -1, -1, ann.Id, -1, -1));
        clock.Reset(TimeSpan.FromSeconds(0.1));
        clock.Start();

        var end = Find<EndOfGameView>();
        Assert.True(Run(() => end.ViewRoot.activeSelf));
        Assert.Equal("1 - 0", end.Score.text);
        Assert.Equal(ClientApi.Cache.Teams[ETeam.Home].Name + " win!", end.Winner.text);
        var box = Find<BoxscoreView>();
        // The goal logged in period 3 shows in the third entry and in the last one.
        Assert.Equal(new[] { "0", "0", "1", "1" }, box.HomePeriodTally.Select(x => x.text));
        Assert.Equal(new[] { "0", "0", "0", "0" }, box.AwayPeriodTally.Select(x => x.text));
        Assert.Equal(ClientApi.Cache.HockeyPlayers[ETeam.Home].Single(x => x.Number == scorer).Name, box.HomeStatLines[0].Name.text);
        Assert.Equal("1", box.HomeStatLines[0].Points.text);

        Press(0, "UIStart");
        // UIStart at the end opens a dialog, and UISubmit on it returns to the front end, which
        // removes the Server.
        Assert.True(PopupManager.Instance.Dialog.gameObject.activeSelf);
        Press(0, "UISubmit");
        Assert.True(Run(() => Find<MainMenuScreen>() != null && !LoadingScreen.Instance.Overlay.activeSelf));
        Assert.Null(Find<Server>());
    }

    [Fact]
    public void SettingsSetInTheGameMenuAreSavedAndLoadedAtTheNextStart()
    {
        HostTests.StartQuickMatch(false);
        Button("SettingsTab").onClick.Invoke();
        var view = Find<SettingsMenuView>();
        view.MasterVolume.value = 0.5f;
        view.SfxVolume.value = 0.4f;
        view.MusicVolume.value = 0.8f;
        view.ScreenShake.value = 0.2f;
        view.Rumble.value = 0.1f;
        // The first sound plays at master times sfx: 0.5 × 0.4 = 0.2, to three decimals.
        Assert.Equal(0.2f, SoundFXManager.instance.Sounds[0].volume, 3);
        Button("Back").onClick.Invoke();
        Assert.NotNull(Find<PlayerListView>());

        SceneManager.LoadScene("Frontend");
        // One frame lets the front end's load take effect before the settings are overwritten.
        PlayerLoop.Step();
        // Every ClientSettings field is set to 1, so any value after the restart can only come
        // from the saved data.
        foreach (var setting in typeof(ClientSettings).GetFields())
            setting.SetValue(null, 1f);
        // The same data folder, so the start reads what the menu saved.
        HostTests.Start(Application.persistentDataPath);

        Assert.Equal(new[] { 0.5f, 0.8f, 0.4f, 0.2f, 0.1f }, new[] { ClientSettings.MasterVolume, ClientSettings.MusicVolume, ClientSettings.SfxVolume, ClientSettings.ScreenShake, ClientSettings.Rumble });
        // The music plays at master times music: 0.5 × 0.8 = 0.4.
        Assert.Equal(0.4f, MusicManager.Instance.Music.volume, 3);
    }

    [Fact]
    public void TheAdminKicksAndBansListedPlayersAndClearsTheBansFromTheGameMenu()
    {
        HostTests.StartQuickMatch(false);
        var bo = Remote("Bo");
        var cy = Remote("Cy");
        Button("AdminTab").onClick.Invoke();
        // A button is matched by its name and by the PlayerName of the admin row that is its
        // parent; the ?. keeps buttons outside admin rows from matching.
        Func<string, string, Button> button = (name, player) => Object.FindObjectsOfType<Button>().Single(x => x.name == name && x.transform.parent.GetComponent<AdminPlayerListElement>()?.PlayerName.text == player);

        button("Kick", "Bo").onClick.Invoke();
        Assert.True(Run(() => !bo.Client.Connected && !Object.FindObjectsOfType<AdminPlayerListElement>().Any(x => x.PlayerName.text == "Bo")));
        button("Ban", "Cy").onClick.Invoke();
        Assert.True(Run(() => !cy.Client.Connected));
        // While Cy is banned, a new connection's Auth code is 0; after ClearBans and half a second
        // of frames it is 1.
        Assert.Equal(0, ConnectRemote("Cy").Auth.Code);
        Button("ClearBans").onClick.Invoke();
        // A condition that never holds just runs frames for half a second.
        Run(() => false, 0.5);
        Assert.Equal(1, ConnectRemote("Cy").Auth.Code);
    }

    public override void Dispose()
    {
        // Loading the front end ends the game and its server, whatever the test left.
        if (Find<Server>() != null)
        {
            SceneManager.LoadScene("Frontend");
            PlayerLoop.Step();
            // Two frames for the load to end the game and its server before the peers stop.
            PlayerLoop.Step();
        }
        m_Peers.ForEach(x => x.Client.Stop());
        foreach (var setting in typeof(ClientSettings).GetFields())
            setting.SetValue(null, 1f);
        // Only folders under the temp path are deleted, such as those StartQuickMatch makes and
        // the settings test reuses.
        if (Application.persistentDataPath.StartsWith(System.IO.Path.GetTempPath()))
            System.IO.Directory.Delete(Application.persistentDataPath, true);
        ReInput.Reset();
        // Put back in case a test ended with the game menu open.
        ClientApi.SendingInputs = true;
        base.Dispose();
    }
}
