/*
 * Runs a GameController directly on the rink scene, without networking, to check game states, AI,
 * goals, hits and input handling. StartMatch loads the rink and creates a controller with AI on
 * and the given period length. It adds one Home player driven by Pad, then attaches a Ticker whose
 * FixedUpdate ticks the game and records each change of GameState. Next it waits for the warmup
 * clock to start and cuts it to 0.1 s. Tests then move skaters and the puck by hand and step the
 * player loop until the expected state appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A match on the host's rink (its Server scene without the game server) with AI on, ticked from
/// FixedUpdate by the player loop as the server does; one human joins Home, which the warmup
/// countdown needs.
/// </summary>
public class MatchTests
{
    /// <summary>
    /// States gains an entry only when the state differs from the last one, so it lists transitions
    /// in order, such as Warmup, Intermission, Faceoff, Play.
    /// </summary>
    private class Ticker : MonoBehaviour
    {
        public GameController Game;
        public readonly List<EGameState> States = new List<EGameState>();

        private void FixedUpdate()
        {
            Game.Tick();
            if (States.Count == 0 || States[States.Count - 1] != Game.GameState)
                States.Add(Game.GameState);
        }
    }

    /// <summary>
    /// Sticks stay at zero, and a button reads as down and pressed only during the OnInputReceived
    /// call that Press makes, so a press lasts exactly that synchronous callback.
    /// </summary>
    private class Pad : IGamePad
    {
        public event OnInputReceivedHandler OnInputReceived;
        private EGamePadButton? m_Pressed;

        public Vector GetLeftStick() { return Vector.Zero; }
        public Vector GetRightStick() { return Vector.Zero; }
        public bool IsButtonDown(EGamePadButton button) { return m_Pressed == button; }
        public bool IsButtonPressed(EGamePadButton button) { return m_Pressed == button; }
        public bool IsButtonReleased(EGamePadButton button) { return false; }

        public void Press(EGamePadButton button)
        {
            m_Pressed = button;
            // The event is raised without a null check, so Press throws if nothing has subscribed.
            OnInputReceived();
            // Cleared afterwards, so later polls by the game see no button held.
            m_Pressed = null;
        }
    }

    private readonly Pad m_Pad = new Pad();
    private GameController m_Game;
    private Ticker m_Ticker;

    private void LoadRink()
    {
        PlayerLoop.Reset();
        SceneManager.Register("Rink", Host.ServerScene.BuildRink);
        SceneManager.LoadScene("Rink");
        PlayerLoop.Step();
        new SoundEvents();
    }

    /// <summary>
    /// The player must be added before the Ticker starts, because the warmup countdown waits for a
    /// human.
    /// </summary>
    private void StartMatch(double periodSeconds)
    {
        LoadRink();
        m_Game = new GameController(new Configuration { AIEnabled = true, PeriodLength = TimeSpan.FromSeconds(periodSeconds) });
        m_Game.AddPlayer(1, m_Pad, false, ETeam.Home);
        m_Ticker = new GameObject("Ticker").AddComponent<Ticker>();
        m_Ticker.Game = m_Game;
        // The 15 s warmup countdown starts once the player is in; it is cut short here.
        var clock = m_Game.Model.GameClock;
        // The clock dropping below 15 s shows the countdown has begun; this waits at most 2 s for
        // it.
        Assert.True(PlayerLoop.Run(() => clock.TimeLeft < TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(2)));
        // Reset to 0.1 s and restarted, so warmup ends after about a tenth of a second.
        clock.Reset(TimeSpan.FromSeconds(0.1));
        clock.Start();
    }

    private bool RunUntil(Func<bool> condition, double seconds)
    {
        return PlayerLoop.Run(condition, TimeSpan.FromSeconds(seconds));
    }

    [Fact]
    public void MatchGoesFromWarmupThroughFaceoffToPlayAndTheNextPeriod()
    {
        // A 1 s period lets the first period end well within the 30 s limit.
        StartMatch(1);
        int drops = 0;
        GameEvents.Instance.OnFaceoff += () => drops++;

        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Faceoff && m_Game.Model.GameClock.Period == 2, 30));
        // After warmup comes an intermission before the first faceoff, and the end of period one
        // leads to an intermission and a faceoff again.
        Assert.Equal(new[] { EGameState.Warmup, EGameState.Intermission, EGameState.Faceoff, EGameState.Play, EGameState.Intermission, EGameState.Faceoff }, m_Ticker.States);
        Assert.Equal(1, drops);
    }

    [Fact]
    public void AnAISkaterPicksUpThePuck()
    {
        StartMatch(60);
        var puck = m_Game.Physics.Puck;

        // Away has no human: its skaters are all AI.
        Assert.True(RunUntil(() => puck.Owner != null && puck.Owner.Team == ETeam.Away, 30));
        Assert.Equal(EGameState.Play, m_Game.GameState);
    }

    [Fact]
    public void APuckShotIntoANetDuringPlayIsAGoalForTheShootersTeam()
    {
        StartMatch(60);
        var physics = m_Game.Physics;
        // Waits until no Away skater is within 3 units of this point, so none is near the shot
        // from it.
        var mouth = new Vector3(26.3f, 0);
        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Play && physics.AwayTeam.All(p => (p.transform.position - mouth).magnitude > 3), 30));
        var shooter = physics.HomeTeam.First(p => p.Role == ERole.Right);
        // Possession is cleared, then set on both the puck and the shooter; carry below repeats
        // the same three steps.
        physics.Puck.CancelPossession(false);
        shooter.transform.position = mouth;
        shooter.Velocity = Vector.Zero;
        physics.Puck.GainPossession(shooter);
        shooter.GainPossession(physics.Puck);

        shooter.Shoot(new Vector(1, 0), 1);

        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Goal, 2));
        var goal = GameEvents.Instance.Goals.Single();
        Assert.Equal(ETeam.Home, goal.Team);
        Assert.Equal(shooter.Number, goal.Scorer);
        Assert.Equal(1, goal.Period);
    }

    [Fact]
    public void ACheckFromThePadRecordsAHit()
    {
        StartMatch(60);
        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Play, 30));
        // Players[1] is the controls added under id 1, and Selected is the skater the pad drives.
        var checker = m_Game.Players[1].Selected;
        var target = m_Game.Physics.AwayTeam.First(p => p.Role == ERole.Center);
        // Places the target 1.5 units along x from the checker, within reach of the check that X
        // triggers.
        target.transform.position = checker.transform.position + new Vector3(1.5f, 0);

        m_Pad.Press(EGamePadButton.X);

        // The hit is read right after the press with no loop step in between, so the check
        // resolves during the pad callback.
        var hit = GameEvents.Instance.Hits.Single(h => h.Hitter == checker.Number);
        Assert.Equal(EHitResult.Hit, hit.Result);
        Assert.Equal(target.Number, hit.Victim);
        Assert.Equal(ETeam.Home, hit.Team);
    }

    [Fact]
    public void APadLeavingWhileItsSkaterChargesAShotLeavesThatSkaterSkating()
    {
        StartMatch(60);
        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Play, 30));
        var skater = m_Game.Players[1].Selected;
        // A single A press puts the selected skater into Shooting at once, without a loop step.
        m_Pad.Press(EGamePadButton.A);
        Assert.Equal(EPlayerState.Shooting, skater.State);

        // Removing the pad mid-charge must return the skater to Skating rather than leave it stuck
        // in Shooting.
        m_Game.RemovePlayer(1);

        Assert.Equal(EPlayerState.Skating, skater.State);
    }

    [Fact]
    public void ALostPuckKeepsItsCarriersHeadingAndCollidesWithItAfterThePeriod()
    {
        StartMatch(60);
        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Play, 30));
        var puck = m_Game.Physics.Puck;
        var carrier = m_Game.Players[1].Selected;
        Action carry = () =>
        {
            puck.CancelPossession(false);
            puck.GainPossession(carrier);
            carrier.GainPossession(puck);
        };
        carry();
        carrier.Velocity = new Vector(6, 0);
        // With the carrier moving at 6 along x, releasing possession leaves the puck with positive
        // x velocity, in the carrier's direction.
        puck.CancelPossession();
        Assert.True(puck.Velocity.x > 0);

        // Held as the period ends: every skater is stood up, then the faceoff takes the puck.
        carry();
        // A 0.05 s clock ends the period while the puck is still held.
        m_Game.Model.GameClock.Reset(TimeSpan.FromSeconds(0.05));
        m_Game.Model.GameClock.Start();
        Assert.True(RunUntil(() => m_Game.GameState == EGameState.Faceoff, 30));

        Assert.Null(puck.Owner);
        // After the faceoff takes the puck, collision between the former carrier and the puck is
        // enabled again.
        Assert.False(Physics2D.GetIgnoreCollision(carrier.GetComponent<Collider2D>(), puck.GetComponent<Collider2D>()));
    }

    [Fact]
    public void WithoutAIAPadThatChangesTeamTakesASkaterOfItsNewTeam()
    {
        LoadRink();
        // No Ticker and no clock handling, because the team change is checked without stepping the
        // loop.
        m_Game = new GameController(new Configuration { AIEnabled = false });
        m_Game.AddPlayer(1, m_Pad, false, ETeam.Home);
        var controls = m_Game.Players[1];

        controls.SetTeam(ETeam.Away);

        Assert.Equal(ETeam.Away, controls.Selected.Team);
    }
}
