/*
 * Drives the client's game display from ClientApi events attached in Awake and detached in
 * OnDestroy. Init builds the GameView and points the camera at the puck, and each state received
 * is shifted into a two-slot buffer. Update blends between the two buffered states by the time
 * since the last arrival. Hits play animations, a miss sound and controller rumble for the players
 * involved. A goal sends the camera to the scorer until a later state is warmup or faceoff, when
 * it returns to the puck.
 */
using System;
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using Rewired;
using UnityEngine;

[RequireComponent(typeof(ClientGameBuilder))]
[RequireComponent(typeof(CameraFollow))]
public class GameViewController : MonoBehaviour
{
    public ViewSettings ViewSettings;
    private GameView m_View;
    private ClientGameBuilder m_Builder;
    private CameraFollow m_Camera;
    private float m_CurrentLerpTime = 0.0f;
    private bool m_GoalSequence;

    /// <summary>
    /// Slot 0 holds the previous state and slot 1 the latest; drawing waits until both are filled.
    /// </summary>
    private GameViewModel[] m_StateBuffer = new GameViewModel[2];

    private DateTime m_LastUpdate = DateTime.MinValue;

    void Awake()
    {
        m_Builder = GetComponent<ClientGameBuilder>();
        m_Camera = GetComponent<CameraFollow>();

        ClientApi.OnInit += BuildView;
        ClientApi.OnHit += PlayHitAnimation;
        ClientApi.OnGameStateReceived += UpdateGameState;
        ClientApi.OnGoalScored += OnGoal;

        MusicManager.Instance.FadeOut(4);
    }

    /// <summary>
    /// Needs BuildView to have run first, since m_View is only set there.
    /// </summary>
    public void PlayEmote(int number, string emote)
    {
        m_View.PlayEmote(number, emote);
    }

    void Update()
    {
        if (m_View != null)
        {
            // True only after at least two states have arrived.
            if (!m_StateBuffer.Any(x => x == null))
            {
                // Elapsed milliseconds over 60: with 30 ms since the last state the blend is 0.5,
                // and from 60 ms on it clamps at the latest state until the next one arrives.
                float interpolation = ((float)(DateTime.UtcNow - m_LastUpdate).TotalMilliseconds) / 60;
                m_View.Update(m_StateBuffer[0], m_StateBuffer[1], interpolation);
            }
        }

        // Set on every frame, so the cursor stays locked even if something else unlocks it.
        Cursor.lockState = CursorLockMode.Locked;

    }

    void UpdateGameState(GameViewModel state)
    {
        // Restarts the blend timer that Update measures from.
        m_LastUpdate = DateTime.UtcNow;

        // The shift must come before storing the new state, or the previous one would be lost.
        m_StateBuffer[0] = m_StateBuffer[1];
        m_StateBuffer[1] = state;

        // Handling some events
        if (m_GoalSequence)
        {
            // The camera is handed back only when play restarts, so it stays on the scorer until
            // then.
            if (state.GameState == EGameState.Warmup || state.GameState == EGameState.Faceoff)
            {
                m_GoalSequence = false;
                m_Camera.Target = m_View.Puck.transform;
            }
        }

        SoundFXManager.instance.PlaySounds(state.SoundEvents);
    }

    void BuildView(GameModel model)
    {
        // Settings are initialised before the builder uses them.
        ViewSettings.Init();

        m_View = m_Builder.BuildGameFromModel(model);
        m_Camera.Target = m_View.Puck.transform;
    }

    void PlayHitAnimation(HitEvent hitEvent)
    {
        // Players are matched by Number across both teams; Single throws unless exactly one view
        // matches.
        var hitter = m_View.HockeyPlayers.SelectMany(x => x.Value).Single(x => x.Value.Number == hitEvent.Hitter.Number).Value;
        hitter.Check(hitEvent.Result);

        if (hitEvent.Result == EHitResult.Hit)
        {
            var victim = m_View.HockeyPlayers.SelectMany(x => x.Value).Single(x => x.Value.Number == hitEvent.Victim.Number).Value;
            victim.ColorSwap.StartHitEffect();
        }

        // Rumble controller
        if (m_StateBuffer[1] != null)
        {
            // Here the state's player Id is compared with the hitter's Number.
            var hitterState = m_StateBuffer[1].Players.SelectMany(x => x.Value).Single(x => x.Id == hitEvent.Hitter.Number);
            // A result of -1 means no controller belongs to that player, and the branch is
            // skipped.
            int controllerId = TeamSelectController.GetControllerIdFromPlayerId(hitterState.SelectedBy);

            // see if we have a controller associated with this hit and that the player has one too
            if (controllerId != -1)
            {
                // The miss sound plays only when the hitter has a controller, since it sits inside
                // this branch.
                if (hitEvent.Result == EHitResult.Missed)
                {
                    SoundFXManager.instance.PlaySounds(new[] { ESoundEvent.Check });
                }

                if (hitEvent.Result == EHitResult.Hit)
                {
                    Rewired.Player player = ReInput.players.GetPlayer(controllerId);

                    foreach (Joystick joystick in player.controllers.Joysticks)
                    {
                        if (!joystick.supportsVibration) continue;

                        //Motor Count: 2
                        //Motor 0 name: Left Motor
                        //Motor 1 name: Right Motor

                        if (joystick.vibrationMotorCount > 0)
                        {
                            // Full strength scaled by the Rumble setting for 0.1 seconds; motors 0
                            // and 1 are each driven only when the joystick reports them.
                            joystick.SetVibration(0, 1.0f * ClientSettings.Rumble, 0.1f);
                        }
                        if (joystick.vibrationMotorCount > 1)
                        {
                            joystick.SetVibration(1, 1.0f * ClientSettings.Rumble, 0.1f);
                        }
                    }
                }
            }

            // figure out if the hit was a legit hit, if so introduce another rumble effect for the victim of the hit
            if (hitEvent.Result == EHitResult.Hit)
            {
                // The victim is rumbled on its own controller, independently of whether the hitter
                // had one.
                var victim = m_StateBuffer[1].Players.SelectMany(x => x.Value).Single(x => x.Id == hitEvent.Victim.Number);
                controllerId = TeamSelectController.GetControllerIdFromPlayerId(victim.SelectedBy);

                // see if we have a controller associated with this hit and that the player has one too
                if (controllerId != -1)
                {
                    Rewired.Player player = ReInput.players.GetPlayer(controllerId);

                    foreach (Joystick joystick in player.controllers.Joysticks)
                    {
                        if (!joystick.supportsVibration) continue;

                        //Motor Count: 2
                        //Motor 0 name: Left Motor
                        //Motor 1 name: Right Motor

                        if (joystick.vibrationMotorCount > 0)
                        {
                            joystick.SetVibration(0, 1.0f * ClientSettings.Rumble, 0.1f);
                        }
                        if (joystick.vibrationMotorCount > 1)
                        {
                            joystick.SetVibration(1, 1.0f * ClientSettings.Rumble, 0.1f);
                        }
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        ClientApi.OnInit -= BuildView;
        ClientApi.OnHit -= PlayHitAnimation;
        ClientApi.OnGameStateReceived -= UpdateGameState;
        ClientApi.OnGoalScored -= OnGoal;

        // Skating sound is switched off when this controller goes away.
        SoundFXManager.instance.ToggleSkatingSfx(false);
    }

    private void OnGoal(GoalEvent goalEvent)
    {
        // The scorer's view is indexed by team, then by the scorer's Number as the dictionary key.
        var player = m_View.HockeyPlayers[goalEvent.Scorer.Team][goalEvent.Scorer.Number];

        m_Camera.Target = player.transform;

        // Read in UpdateGameState to return the camera to the puck.
        m_GoalSequence = true;
    }
}
