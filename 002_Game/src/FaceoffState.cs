/*
 * Runs a faceoff as a sequence of phases advanced by repeated Execute calls. Players are steered
 * to mirrored spots around the origin, and the puck is placed there and held for a drop delay.
 * Each side's taker is then polled until one shoots the puck, and a short pause follows before
 * IsDone turns true. OnEnter must run before Execute, since it builds the two takers and switches
 * off player collisions. OnExit restores collisions and controls and rewinds the phase, so the
 * same instance can be reused. A taker is either a human reading a gamepad or an AI that fires
 * after a random reaction time.
 */
using System;
using Game.Physics;
using HockeyModules.DataModel;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Vector = HockeyModules.DataModel.Vector;

namespace Game
{
	public class FaceoffState : StateMachine.State
	{
		/// <summary>
		/// Phases advance only forward, LiningUp through End, and only inside Execute; Reset puts
		/// the phase back to LiningUp.
		/// </summary>
		private enum EFaceoffState
		{
			LiningUp,
			DroppingPuck,
			WaitingForInput,
			End
		}

		/// <summary>
		/// Common shape for the home and away sides, so Execute and DoFaceoff can poll and use
		/// either without knowing whether a human or the AI is behind it.
		/// </summary>
		private interface IFaceoffTaker
		{
			bool TakeFaceoff { get; }
			Vector Direction { get; }
			float Power { get; }
		}

		private class AIFaceoffTaker : IFaceoffTaker
		{
			/// <summary>
			/// Set at construction, so the reaction time counts from when the taker is built.
			/// Takers built in AssignCenters during OnEnter are past their delay of at most 0.75 s
			/// once WaitingForInput begins, at least 3 s later.
			/// </summary>
			private readonly DateTime m_FaceoffStart = DateTime.UtcNow;
			private readonly TimeSpan m_ReactionTime;
			private Vector m_Direction;
			private ETeam m_Team;

			public AIFaceoffTaker(TimeSpan reactionTime, ETeam team)
			{
				m_ReactionTime = reactionTime;
				m_Team = team;
				var dirPolarity = UnityEngine.Random.value > 0.5f ? -1 : 1;
				// Initial direction: x is 0.1 to 1 scaled by the team value, and y lies between
				// -dirPolarity and -0.6 * dirPolarity. DoFaceoff uses this value when the taker is
				// passed in straight after construction, as in the timeout branch of Execute.
				m_Direction = new UnityEngine.Vector2(UnityEngine.Random.Range(0.1f, 1.0f) * (int)team, UnityEngine.Random.Range(-1 * dirPolarity, -0.6f * dirPolarity)).normalized.FromUnityVector();
			}

			public bool TakeFaceoff
			{
				get
				{
					// Each poll draws a fresh direction before answering, so Direction reflects
					// the latest poll; with dirPolarity 1 the y range is -1 to -0.4.
					var dirPolarity = UnityEngine.Random.value > 0.5f ? -1 : 1;
					m_Direction = new Vector(
						UnityEngine.Random.Range(0.1f, 1.0f) * (int)m_Team, 
						UnityEngine.Random.Range(-1 * dirPolarity, -0.4f * dirPolarity), 
						0).NormalizeOrDefault();
					// Redraws while normalization yields NaN, keeping the same dirPolarity.
					while (Vector.IsNaN(m_Direction))
						m_Direction = new Vector(UnityEngine.Random.Range(0.1f, 1.0f) * (int)m_Team, UnityEngine.Random.Range(-1 * dirPolarity, -0.4f * dirPolarity), 0).NormalizeOrDefault();

					// Turns true once the reaction time has passed since construction and stays
					// true afterwards.
					return DateTime.UtcNow >= m_FaceoffStart + m_ReactionTime;
				}
			}

			public Vector Direction { get { return m_Direction; } }

			public float Power { get { return 15f; } }
		}

		private class HumanFaceoffTaker : IFaceoffTaker
		{
			private readonly PlayerControls m_Controls;

			public HumanFaceoffTaker(PlayerControls ctrls)
			{
				m_Controls = ctrls;
			}

			public bool TakeFaceoff { get { return m_Controls.Input.IsButtonPressed(EGamePadButton.A); } }

			public Vector Direction { get { return m_Controls.Input.GetLeftStick(); } }

			/// <summary>
			/// Half of the selected player's pass power, so Selected must be set; AssignCenters
			/// tries to select the center for a taker's controls.
			/// </summary>
			public float Power { get { return m_Controls.Selected.PassPower / 2f; } }
		}

		/// <summary>
		/// A player at distance 0.25 or more from its spot is not yet in position.
		/// </summary>
		private const float k_Tolerance = 0.25f;
		private const int k_PlayerLayer = 8;
		private const int k_PlayerBlockLayer = 9;
		private const int k_PuckLayer = 11;
		private const int k_NetLayer = 10;

		private readonly Dictionary<ETeam, List<HockeyPlayerPhysics>> m_Players = new Dictionary<ETeam, List<HockeyPlayerPhysics>>();
		private readonly PuckPhysics m_Puck;
		private readonly Dictionary<int, PlayerControls> m_Controls;
		private IFaceoffTaker m_HomeTaker;
		private IFaceoffTaker m_AwayTaker;
		public bool IsDone { get { return m_IsDone; } }
		private bool m_IsDone = false;
		private readonly SteeringBehavior m_Steering = new SteeringBehavior();
		private EFaceoffState m_State = EFaceoffState.LiningUp;

		/// <summary>
		/// Spots for the away team; Execute mirrors them through the origin for home by multiplying
		/// by -1, so away center stands at (1.5, 0) and home center at (-1.5, 0). Every player's
		/// Role must be a key here, or the lookup throws KeyNotFoundException.
		/// </summary>
		public static Dictionary<ERole, UnityEngine.Vector2> FaceoffPositions = new Dictionary<ERole, UnityEngine.Vector2>
		{
			{ ERole.Center, new UnityEngine.Vector2(1.5f, 0) },
			{ ERole.Right, new UnityEngine.Vector2(1.25f, 6.0f) },
			{ ERole.LeftDefense, new UnityEngine.Vector2(8.0f, -3.25f) },
			{ ERole.RightDefense, new UnityEngine.Vector2(8.0f, 3.25f) }
		};

		/// <summary>
		/// DateTime.MaxValue marks these times unset, and adding a TimeSpan to MaxValue throws, so
		/// each must be assigned before the phase that reads it, as DoFaceoff and the earlier phase
		/// branches do.
		/// </summary>
		private DateTime m_FaceoffTime = DateTime.MaxValue;
		private TimeSpan m_FaceoffEndTime = TimeSpan.FromSeconds(.25);

		private TimeSpan m_FaceoffDropTime = TimeSpan.FromSeconds(3);
		private DateTime m_FaceoffDropTimeStart = DateTime.MaxValue;

		/// <summary>
		/// Zero shift added to every target in both Execute and AllInPosition, keeping the layout
		/// centered on the origin where the puck is placed.
		/// </summary>
		private static Vector Offset = new Vector(0,0,0);
		private TimeSpan m_InputWaitTime = TimeSpan.FromSeconds(3);
		private DateTime m_WaitingForInputStart = DateTime.MaxValue;

		public FaceoffState(GamePhysicsModel model, Dictionary<int, PlayerControls> controls)
		{
			m_Players[ETeam.Home] = model.HockeyPlayers[ETeam.Home];
			m_Players[ETeam.Away] = model.HockeyPlayers[ETeam.Away];
			m_Puck = model.Puck;
			m_Controls = controls;
		}

		public override void Execute()
		{
			// Steering runs before the phase switch on every call, so players keep being pulled to
			// their spots in every phase, including after the puck is shot.
			m_Players[ETeam.Away].ForEach(p =>
				p.Push(m_Steering.Arrive(FaceoffPositions[p.Role].FromUnityVector() * 1 + Offset, p.Position, p.Velocity, p.MaxSpeed, SteeringBehavior.Deceleration.fast)));

			m_Players[ETeam.Home].ForEach(p =>
				p.Push(m_Steering.Arrive(FaceoffPositions[p.Role].FromUnityVector() * -1 + Offset, p.Position, p.Velocity, p.MaxSpeed, SteeringBehavior.Deceleration.fast)));

			switch (m_State)
			{
				case EFaceoffState.LiningUp:
					if (AllInPosition())
					{
						m_Puck.CancelPossession(true);
						m_Puck.SetPosition(UnityEngine.Vector2.zero.FromUnityVector());
						m_Puck.Velocity = Vector.Zero;
						m_FaceoffDropTimeStart = DateTime.UtcNow;
						m_State = EFaceoffState.DroppingPuck;

						// Raised once per faceoff, when the puck is placed and the drop delay
						// starts.
						GameEvents.Instance.Faceoff();
					}

					break;

				case EFaceoffState.DroppingPuck:
					if (DateTime.UtcNow >= m_FaceoffDropTimeStart + m_FaceoffDropTime)
					{
						m_Puck.CancelPossession(true);
						m_WaitingForInputStart = DateTime.UtcNow;
						m_State = EFaceoffState.WaitingForInput;
					}

					break;

				case EFaceoffState.WaitingForInput:
					// Home is polled first and the else-if short-circuits, so on a tick where both
					// would fire home wins, and an AI away taker redraws its direction only when
					// home declines.
					if (m_HomeTaker.TakeFaceoff)
						DoFaceoff(m_HomeTaker);
					else if (m_AwayTaker.TakeFaceoff)
						DoFaceoff(m_AwayTaker);
					else if (DateTime.UtcNow > m_WaitingForInputStart + m_InputWaitTime)
					{
						// After 3 s without either side firing, a fresh AI away taker is built and
						// used at once without polling it, so the shot uses its constructor
						// direction and power 15.
						m_AwayTaker = new AIFaceoffTaker(TimeSpan.FromSeconds( UnityEngine.Random.Range(0.15f,0.75f) ),ETeam.Away);
						DoFaceoff(m_AwayTaker);
					}

					break;

				case EFaceoffState.End:
					// Reached only after DoFaceoff has set m_FaceoffTime, so IsDone turns true
					// 0.25 s after the shot.
					if (DateTime.UtcNow > m_FaceoffTime + m_FaceoffEndTime)
						m_IsDone = true;

					break;
			}
		}

		public override void OnEnter()
		{
			SoundEvents.Instance.AddEvent(ESoundEvent.Faceoff);

			// Controls stay off for the whole faceoff, so players move only by steering; the four
			// ignored layer pairs let players pass through one another, the puck, the nets and the
			// block layer while lining up.
			m_Controls.Values.ToList().ForEach(x => x.Enabled = false);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PlayerLayer);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PuckLayer);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_NetLayer);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PlayerBlockLayer);
				
			m_Puck.CancelPossession(true);
			// Builds both takers that Execute later polls; it runs after possession is cancelled
			// and before the puck is placed at the origin.
			AssignCenters();
			m_Puck.SetPosition(UnityEngine.Vector2.zero.FromUnityVector());
			m_Puck.Velocity = Vector.Zero;
			m_Puck.ResetPossessionHistory();
		}

		public override void OnExit()
		{
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PlayerLayer, false);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PuckLayer, false);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_NetLayer, false);
			Physics2D.IgnoreLayerCollision(k_PlayerLayer, k_PlayerBlockLayer, false);

			m_Controls.Values.ToList().ForEach(x => x.Enabled = true);
			// Rewinds to LiningUp with unset times, so the next OnEnter starts a fresh sequence.
			Reset();
		}

		private void DoFaceoff(IFaceoffTaker taker)
		{
			// Every player is stood up before the puck is passed with the taker's direction and
			// power.
			m_Players.Values.SelectMany(x => x).ToList().ForEach(x => x.GetUp());
			m_Puck.Pass(taker.Direction, taker.Power);
			m_FaceoffTime = DateTime.UtcNow;
			m_State = EFaceoffState.End;
		}

		private void Reset()
		{
			m_FaceoffTime = DateTime.MaxValue;
			m_FaceoffDropTimeStart = DateTime.MaxValue;
			m_IsDone = false;
			m_State = EFaceoffState.LiningUp;
		}

		private bool AllInPosition()
		{
			// Inactive players are skipped, so with none active this returns true. Targets are
			// scaled by the team's integer value, the same factor the AI applies to its x
			// direction.
			return !m_Players.SelectMany(x => x.Value).Any(player => player.isActiveAndEnabled && UnityEngine.Vector2.Distance(player.Position.ToUnityVector(),
				FaceoffPositions[player.Role] * (float)(int)player.Team + Offset.ToUnityVector()) >= k_Tolerance);
		}

		private void AssignCenters()
		{
			// SingleOrDefault throws InvalidOperationException if more than one control already
			// has the same team's center selected.
			var homeControls = m_Controls.Values.SingleOrDefault(x => x.Selected != null && x.Selected.Role == ERole.Center && x.Selected.Team == ETeam.Home);
			var awayControls = m_Controls.Values.SingleOrDefault(x => x.Selected != null && x.Selected.Role == ERole.Center && x.Selected.Team == ETeam.Away);
			var humanHome = m_Controls.Values.Where(x => x.Team == ETeam.Home);
			var humanAway = m_Controls.Values.Where(x => x.Team == ETeam.Away);

			// A side with no control assigned to its team gets an AI taker with a 0.15 to 0.75 s
			// reaction time.
			if (humanHome.Count() == 0)
				m_HomeTaker = new AIFaceoffTaker(TimeSpan.FromSeconds(UnityEngine.Random.Range(0.15f, 0.75f)), ETeam.Home);
			else
			{
				if (homeControls == null)
				{
					// With human controls but none on the center, the first one is switched to the
					// center. The taker is built even if that switch fails, and then reads
					// whichever player stays selected.
					var controls = humanHome.First();
					if (!controls.TrySetSelected(m_Players[ETeam.Home].SingleOrDefault(x => x.Role == ERole.Center)))
						Debug.LogWarning("Error setting selected player to C");

					m_HomeTaker = new HumanFaceoffTaker(controls);
				}
				else
				{
					m_HomeTaker = new HumanFaceoffTaker(homeControls);
				}
			}

			if (humanAway.Count() == 0)
				m_AwayTaker = new AIFaceoffTaker(TimeSpan.FromSeconds(UnityEngine.Random.Range(0.15f, 0.75f)), ETeam.Away);
			else
			{
				if (awayControls == null)
				{
					var controls = humanAway.First();
					if (!controls.TrySetSelected(m_Players[ETeam.Away].SingleOrDefault(x => x.Role == ERole.Center)))
						Debug.LogError("Error setting selected player to C");

					m_AwayTaker = new HumanFaceoffTaker(controls);
				}
				else
				{
					m_AwayTaker = new HumanFaceoffTaker(awayControls);
				}
			}
		}
	}
}
