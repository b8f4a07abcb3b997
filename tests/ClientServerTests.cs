/*
 * Tests that run a game server and its clients over loopback, using the helpers this class
 * inherits from Loopback. A typical test calls StartServer, may join a second peer named "Bo" with
 * JoinPeer, then calls Connect for ClientApi. It then makes requests and uses RunUntil to wait for
 * a condition, asserting that the wait succeeded. Request results arrive in callbacks that set
 * local variables, and the waits poll those variables. Some tests change the server's clock,
 * skater positions and puck possession directly, so they reach a game situation without playing up
 * to it.
 */
using System;
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using HockeyModules.Networking.Dtos;
using UnityEngine;
using Xunit;

/// <summary>
/// ClientApi and other clients playing on a GameServer over loopback.
/// </summary>
public class ClientServerTests : Loopback
{
    /// <summary>
    /// A scripted pad: its state is whatever the test last wrote to Left and Boost, so the test can
    /// steer a skater between waits.
    /// </summary>
    private class Stick : IGamePad
    {
        /// <summary>
        /// Subscriptions are dropped and the event is never raised, so the pad only affects code
        /// that calls its methods.
        /// </summary>
        public event OnInputReceivedHandler OnInputReceived { add { } remove { } }
        public Vector Left = Vector.Zero;
        public bool Boost;

        public Vector GetLeftStick() { return Left; }
        public Vector GetRightStick() { return Vector.Zero; }
        /// <summary>
        /// Boost holds the left trigger down; all other buttons read as up, and no button is ever
        /// pressed or released.
        /// </summary>
        public bool IsButtonDown(EGamePadButton button) { return Boost && button == EGamePadButton.LeftTrigger; }
        public bool IsButtonPressed(EGamePadButton button) { return false; }
        public bool IsButtonReleased(EGamePadButton button) { return false; }
    }

    /// <summary>
    /// Joins the home team and fails the test if the success callback has not run when RunUntil
    /// returns; the failure callback does nothing, so a refusal shows up only as that failed
    /// assert.
    /// </summary>
    private void JoinGame(int id, IGamePad pad)
    {
        bool joined = false;
        ClientApi.JoinGame(id, pad, ETeam.Home, () => joined = true, () => { });
        Assert.True(RunUntil(() => joined));
    }

    [Fact]
    public void AClientConnectsAndIsInitialisedWithTheTeamsAndPlayers()
    {
        StartServer();
        var other = JoinPeer("Bo");

        Connect();

        var cache = ClientApi.Cache;
        Assert.Equal(Controller.Model.Teams[ETeam.Home].Name, cache.Teams[ETeam.Home].Name);
        Assert.Equal(Controller.Model.Teams[ETeam.Away].Name, cache.Teams[ETeam.Away].Name);
        Assert.Equal(4, cache.HockeyPlayers[ETeam.Home].Count);
        Assert.Equal(4, cache.HockeyPlayers[ETeam.Away].Count);
        Assert.Equal("Bo", cache.Players[other.PlayerId].Name);
    }

    [Fact]
    public void JoiningTheRoomAndDisconnectingAreToldToTheOthers()
    {
        StartServer();
        var other = JoinPeer("Bo");
        Connect();

        var me = JoinRoom();

        Assert.True(RunUntil(() => other.Received.OfType<PlayerJoinedRoomDto>().Any(x => x.PlayerId == me.Id && x.Name == "Ann")));
        Assert.Equal(EPlayerType.Local, ClientApi.Cache.Players[me.Id].Type);
        other.Client.Disconnect();
        Assert.True(RunUntil(() => !ClientApi.Cache.Players.ContainsKey(other.PlayerId)));
    }

    [Fact]
    public void APlayerJoinsATeamWithAColourAndLeavesIt()
    {
        StartServer();
        var other = JoinPeer("Bo");
        Connect();
        var me = JoinRoom();

        JoinGame(me.Id, new Stick());

        Assert.Equal(EPlayerTeam.Home, me.Team);
        Assert.True(me.ColorId >= 0);
        // The test expects the other peer's DTO to carry Team -1 and the same ColorId, even though
        // me.Team reads EPlayerTeam.Home locally.
        Assert.True(RunUntil(() => other.Received.OfType<PlayerJoinedGameDto>().Any(x => x.PlayerId == me.Id && x.Team == -1 && x.ColorId == me.ColorId)));

        bool left = false;
        ClientApi.LeaveGame(me.Id, () => left = true, () => { });
        Assert.True(RunUntil(() => left));
        Assert.Equal(EPlayerTeam.Spectator, me.Team);
        Assert.Equal(-1, me.ColorId);
        Assert.True(RunUntil(() => other.Received.OfType<PlayerLeftGameDto>().Any(x => x.PlayerId == me.Id)));
    }

    /// <summary>
    /// The test runs once with false and once with true passed to StartServer; in both runs the pad
    /// must move and boost the skater this player selected.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PadInputMovesAndBoostsTheSkaterInTheGameStateTheClientReceives(bool ai)
    {
        StartServer(ai);
        Connect();
        var me = JoinRoom();
        var pad = new Stick();
        JoinGame(me.Id, pad);
        // This lambda runs again on every poll, so each check reads the game state the cache holds
        // at that moment.
        Func<HockeyPlayerViewModel> skater = () => ClientApi.Cache.GameState.Players[ETeam.Home].SingleOrDefault(x => x.SelectedBy == me.Id);
        Assert.True(RunUntil(() => skater() != null));
        var start = skater().Position;

        pad.Left = new Vector(1, 0, 0);

        // The skater must move more than 2 units along x. Then, with boost held, its stamina must
        // fall by more than 5 from the value read here.
        Assert.True(RunUntil(() => skater().Position.x > start.x + 2));
        var stamina = skater().Stamina;
        pad.Boost = true;
        Assert.True(RunUntil(() => skater().Stamina < stamina - 5));
    }

    [Fact]
    public void AGoalReachesTheClientsCacheAndScore()
    {
        StartServer(true);
        Connect();
        var game = Controller;
        // The warmup clock is cut short, so play starts at once.
        game.Model.GameClock.Reset(TimeSpan.FromSeconds(0.1));
        game.Model.GameClock.Start();
        // The wait below requires every away skater to be more than 3 units from this point, so no
        // defender is near where the shot is taken.
        var mouth = new Vector3(26.3f, 0);
        Assert.True(RunUntil(() => game.GameState == EGameState.Play && game.Physics.AwayTeam.All(p => (p.transform.position - mouth).magnitude > 3), 30));
        var shooter = game.Physics.HomeTeam.First(p => p.Role == ERole.Right);
        // The current carrier gives up the puck before the shooter is placed here at rest.
        // Possession is then set on both sides: the puck gets the shooter, and the shooter gets
        // the puck.
        game.Physics.Puck.CancelPossession(false);
        shooter.transform.position = mouth;
        shooter.Velocity = Vector.Zero;
        game.Physics.Puck.GainPossession(shooter);
        shooter.GainPossession(game.Physics.Puck);

        shooter.Shoot(new Vector(1, 0), 1);

        Assert.True(RunUntil(() => ClientApi.Cache.Goals.Count == 1));
        Assert.Equal(shooter.Number, ClientApi.Cache.Goals[0].Scorer.Number);
        Assert.Equal(1, ClientApi.Cache.HomeScore);
        Assert.Equal(0, ClientApi.Cache.AwayScore);
    }

    [Fact]
    public void AnAdminSetByPasswordKicksAPlayer()
    {
        var config = StartServer();
        var other = JoinPeer("Bo");
        Connect();
        string result = null;

        // With no password set, the server's own is not one anyone could guess.
        ClientApi.SetAdmin("password", () => result = "admin", () => result = "refused");
        Assert.True(RunUntil(() => result != null));
        Assert.Equal("refused", result);
        result = null;
        // The AdminPassword from the config StartServer returned is accepted, and the Kick below
        // is sent only after this has succeeded.
        ClientApi.SetAdmin(config.AdminPassword, () => result = "admin", () => result = "refused");
        Assert.True(RunUntil(() => result != null));
        Assert.Equal("admin", result);

        ClientApi.Kick(other.PlayerId, () => { }, () => { });

        Assert.True(RunUntil(() => !other.Client.Connected && !ClientApi.Cache.Players.ContainsKey(other.PlayerId)));
    }

    [Fact]
    public void ABannedAddressIsRefusedUntilTheBansAreCleared()
    {
        var config = StartServer();
        var other = JoinPeer("Bo");
        Connect();
        bool done = false;
        ClientApi.SetAdmin(config.AdminPassword, () => done = true, () => { });
        Assert.True(RunUntil(() => done));

        ClientApi.Ban(other.PlayerId, () => { }, () => { });

        Assert.True(RunUntil(() => !other.Client.Connected));
        // While the ban holds, the test expects Auth.Code 0 for a new connection from the same
        // peer name; after ClearBan succeeds, it expects 1.
        Assert.Equal(0, ConnectPeer("Bo").Auth.Code);
        done = false;
        ClientApi.ClearBan(() => done = true, () => { });
        Assert.True(RunUntil(() => done));
        Assert.Equal(1, ConnectPeer("Bo").Auth.Code);
    }

    [Fact]
    public void AnEmoteReachesEveryClient()
    {
        StartServer();
        var other = JoinPeer("Bo");
        Connect();
        var me = JoinRoom();
        Emote shown = null;
        Action<Emote> show = x => shown = x;
        // The handler is removed in the finally block, so it does not stay subscribed after this
        // test, even when the wait fails.
        ClientApi.OnEmote += show;
        try
        {
            ClientApi.SendEmote(me.Id, EEmote.Nice);

            Assert.True(RunUntil(() => shown != null && other.Received.OfType<EmoteDto>().Any()));
        }
        finally
        {
            ClientApi.OnEmote -= show;
        }
        Assert.Equal(me.Id, shown.PlayerId);
        Assert.Equal(EEmote.Nice, shown.EmoteType);
        Assert.Equal(EEmote.Nice, other.Received.OfType<EmoteDto>().Single().EmoteType);
    }
}
