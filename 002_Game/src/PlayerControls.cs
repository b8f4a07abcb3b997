/*
 * Maps one gamepad onto the skater it currently controls. The pad's input event calls Update,
 * which turns sticks and buttons into boost, shot charge and release, passes, switching to another
 * skater and checks. SetTeam must run before any skater can be controlled. It builds a
 * PlayerSelection over the team's roster, subscribes so that a skater receiving the puck becomes
 * selected, and asks for a free skater near the puck. TrySetSelected turns down skaters already
 * claimed in the GameController's record for the team. Destroy removes the subscriptions and
 * cancels any shot charge.
 */
using Game.Gameplay.AI;
using Game.Physics;
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class PlayerControls
    {
        /// <summary>
        /// The pass target must lie within this angle of the left stick direction and within the
        /// distance below; otherwise the pass follows the raw stick.
        /// </summary>
        private const float k_PassAutoAimAngleTolerance = 2f;
        private const float k_PassAutoAimDistanceTolerance = 200f;

        public readonly int RoomPlayerId;
        public int ColorId;
        public bool Enabled;

        private readonly IGamePad m_Input;
        private readonly GamePhysicsModel m_Model;
        private readonly GameController m_GameController;
        private ETeam m_Team;
        private const float k_OneTimerTolerance = .5f;
        private PlayerSelection m_Selection;
        private bool m_AutoShotAim = false;
        /// <summary>
        /// Auto-aim targets the net only when the skater is closer than this; from further away the
        /// right stick direction is used unchanged.
        /// </summary>
        private float m_AutoaimRange = 25f;
        private Vector m_AutoAimDir = new Vector(1.0, 0.0, 0.0);
        private DateTime m_LastPuckReceived = DateTime.MinValue;
        private HockeyPlayerPhysics m_Selected;
        private bool m_PlayerSwitchingEnabled = true;
        public HockeyPlayerPhysics Selected
        {
            get
            {
                return m_Selected;
            }
        }
        public ETeam Team
        {
            get
            {
                return m_Team;
            }
        }
        public IGamePad Input 
        {
            get
            {
                return m_Input;
            }
        }

        /// <summary>
        /// With auto-aim on, this returns the direction captured when A was last handled while
        /// skating, not the live stick.
        /// </summary>
        public Vector ShotDir
        {
            get
            {
                if (m_AutoShotAim)
                    return m_AutoAimDir;
                else
                    return Input.GetRightStick();
            }
        }

        public PlayerControls(int roomPlayerId, int colorId, IGamePad input, bool autoShotAim, GamePhysicsModel model, GameController controller)
        {
            RoomPlayerId = roomPlayerId;
            m_Input = input;
            m_Model = model;
            m_GameController = controller;
            m_Selection = null;
            // Update is driven by the pad's input event, not by a frame loop; Destroy must
            // unsubscribe it, and the puck-received handler SetTeam adds.
            m_Input.OnInputReceived += Update;
            m_AutoShotAim = autoShotAim;
            ColorId = colorId;
        }

        public void Destroy()
        {
            m_Input.OnInputReceived -= Update;
            if(m_Selection != null)
            {
                m_Selection.RemoveReceivedEvent(PlayerReceivedPuck);
            }
            if(Selected != null)
            {
                Selected.ChargeShot.CancelCharging();
            }
        }

        public void SetTeam(ETeam team)
        {
            m_Team = team;
            // The handler is detached from the old roster first; otherwise skaters of the previous
            // team could still take over this controller when they receive the puck.
            if(m_Selection != null)
            {
                m_Selection.RemoveReceivedEvent(PlayerReceivedPuck);
            }
            m_Selection = new PlayerSelection(team == ETeam.Home ? m_Model.HomeTeam : m_Model.AwayTeam);
            m_Selection.AddReceivedEvent(PlayerReceivedPuck);
            // The set holds the numbers already claimed on the team, so the selection skips
            // skaters held by other controllers.
            if(!TrySetSelected(m_Selection.GetClosestSelectable(m_Model.Puck.Position, Selected, new HashSet<int>(m_GameController.GetSelectedPlayers(team).Values))))
            {
                Debug.LogError("No Selectable players found when trying to join team.");
            }
        }

        private void PlayerReceivedPuck(HockeyPlayerPhysics player)
        {
            // A puck received during a faceoff does not switch the controlled skater.
            if (player.State == EPlayerState.FaceOff)
                return;
            if(TrySetSelected(player))
            {
                m_LastPuckReceived = DateTime.UtcNow;
            }
        }

        public void Update()
        {
            if (Selected == null || !Enabled)
                return;
            var movementVector = m_Input.GetLeftStick();
            var shotVector = m_Input.GetRightStick();

            // Boost follows the trigger's held state on every update, so letting go ends the
            // boost.
            Selected.Boost(m_Input.IsButtonDown(EGamePadButton.LeftTrigger));

            // While A is held and the skater is skating, the aim is recomputed toward the opposing
            // net on each update: Home aims at AwayNet.
            if (m_Input.IsButtonDown(EGamePadButton.A) && Selected.State == EPlayerState.Skating)
            {
                SetAutoAimDir(Selected.Team == ETeam.Home ? m_Model.AwayNet : m_Model.HomeNet);
                Selected.ChargeShot.StartCharging();
            }

            if (Selected.HasPuck)
            {
                if (m_Input.IsButtonPressed(EGamePadButton.B))
                {

                    // The pass target is picked from the left stick direction. When no teammate
                    // fits the tolerances, the puck is passed along the stick vector itself.
                    var target = ClosestTeammateToDirection(Selected, movementVector);
                    if(target != null)
                    {
                        var passVector = AIExtensions.GetPassVector(Selected, target, m_Model.Puck.Mass);
                        var angle = Vector.Angle(movementVector, passVector);
                        Selected.Pass(passVector);
                        // Tells the team which skater number should expect the pass, from where
                        // and along which vector.
                        MessageRouter.Instance.SendMessage(Selected.Team, MessageRouter.EMessageType.ReceivePass, target.Number, Selected.Position, passVector);
                    }
                    else
                    {
                        Selected.Pass(movementVector);
                    }

                }
                if(m_Input.IsButtonReleased(EGamePadButton.A))
                {
                    Selected.ChargeShot.ReleaseShot(m_AutoShotAim ? m_AutoAimDir : shotVector);
                }
            }
            else
            {
                // Releasing A without the puck drops the charged shot rather than firing it.
                if (m_Input.IsButtonReleased(EGamePadButton.A))
                {
                    Selected.CancelShot();
                }
                if (m_Input.IsButtonPressed(EGamePadButton.B))
                {
                    // B without the puck moves control to another free skater, closest to the puck
                    // first.
                    TrySetSelected(m_Selection.GetClosestSelectable(m_Model.Puck.Position, Selected, new HashSet<int>(m_GameController.GetSelectedPlayers(m_Team).Values)));
                }
                if(m_Input.IsButtonPressed(EGamePadButton.X))
                {
                    var opponent = ClosestOpponent(Selected);
                    if(opponent != null)
                    {
                        Selected.Check(opponent);
                    }
                }
            }
            // Stick deflection scales top speed, so half deflection asks for half of MaxSpeed.
            Selected.SetMoveVector(movementVector * Selected.MaxSpeed);
            // Skating sound plays only for a skating skater with stick deflection above 0.2,
            // outside faceoff and game over.
            if(Selected.State == EPlayerState.Skating && m_GameController.GameState != EGameState.Faceoff && m_GameController.GameState != EGameState.Gameover && movementVector.Magnitude > 0.2f)
            {
                SoundEvents.Instance.AddEvent(ESoundEvent.Skate);
            }
        }

        public bool TrySetSelected(HockeyPlayerPhysics player)
        {
            // Once a skater of its own team is selected, switching is refused unless player
            // switching and AI are both enabled.
            if ((m_PlayerSwitchingEnabled && m_GameController.IsAIEnabled) == false && Selected != null && Selected.Team == Team)
                return false;
            // The candidate must belong to this controller's roster and must not already be
            // claimed on this team.
            if (player != null && m_Selection.IsSelectable(player) && !m_GameController.GetSelectedPlayers(Team).ContainsValue(player.Number))
            {
                // Shot charge and boost are cleared on both the old and the new skater, so neither
                // keeps a held action after the switch.
                if (Selected != null)
                {
                    Selected.CancelShot();
                    Selected.Boost(false);
                }
                m_Selected = player;
                m_Selected.CancelShot();
                m_Selected.Boost(false);
                return true;
            }
            return false;
        }

        private HockeyPlayerPhysics ClosestOpponent(HockeyPlayerPhysics player)
        {
            HockeyPlayerPhysics closest = null;
            // Linear scan of the other team; null when it has no skaters, and on a distance tie
            // the earlier skater is kept.
            foreach(var opponent in m_Model.HockeyPlayers[Team == ETeam.Home ? ETeam.Away : ETeam.Home])
            {
                if(closest == null || Vector.Distance(opponent.Position, player.Position) < Vector.Distance(closest.Position, player.Position))
                {
                    closest = opponent;
                }
            }
            return closest;
        }

        private HockeyPlayerPhysics ClosestTeammateToDirection(HockeyPlayerPhysics from, Vector dir)
        {
            // Keeps the teammate with the smallest angle that is also within both tolerances. The
            // passer is excluded, and the result is null when no teammate qualifies.
            var minAngle = double.MaxValue;
            var team = (Team == ETeam.Home ? m_Model.HomeTeam : m_Model.AwayTeam);
            HockeyPlayerPhysics closest = null;
            foreach(var player in team)
            {
                if(player != from)
                {
                    var toPlayer = player.Position - from.Position;
                    var angle = Vector.Angle(dir, toPlayer);
                    if(minAngle > angle && angle <= k_PassAutoAimAngleTolerance && Vector.Distance(player.Position, from.Position) <= k_PassAutoAimDistanceTolerance)
                    {
                        minAngle = angle;
                        closest = player;
                    }
                }
            }
            return closest;
        }

        private void SetAutoAimDir(NetPhysics net)
        {
            if ((Selected.transform.position.FromUnityVector() - net.Position).Magnitude >= m_AutoaimRange)
            {
                m_AutoAimDir = Input.GetRightStick();
                return;
            }

            // Offsets the aim vertically from the net centre by stick y times net width divided by
            // a random 1.5..3. With width 6, stick y 0.5 and divisor 2, the offset is 1.5.
            Vector randomTarget = net.Position + new Vector(0, Input.GetRightStick().y, 0) * (net.Width/UnityEngine.Random.Range(1.5f, 3f));
            Vector target = randomTarget - Selected.transform.position.FromUnityVector();
            m_AutoAimDir = target.NormalizeOrDefault(); 
        }
    }
}
