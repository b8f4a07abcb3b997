/*
 * Covers live play. On entry it hooks goal events from both nets and starts the clock, and on exit
 * it undoes both and restores every player's state.
 */
using System;
using Game.Physics;
using HockeyModules.DataModel;
using System.Linq;

namespace Game
{
	public class PlayState : StateMachine.State
	{
		private GameClock m_Clock;
		private NetPhysics m_HomeNet;
		private NetPhysics m_AwayNet;
		private Action<ETeam> OnGoalScored = null;
		private GamePhysicsModel m_Model;

		public PlayState(GameClock clock, Action<ETeam> onGoalScored, GamePhysicsModel model)
		{
			m_Clock = clock;
			m_HomeNet = model.HomeNet;
			m_AwayNet = model.AwayNet;
			OnGoalScored = onGoalScored;
			m_Model = model;
		}

		/// <summary>
		/// Does nothing per call; goals reach this state only through the net events.
		/// </summary>
		public override void Execute()
		{
		}

		public override void OnEnter()
		{
			// A puck in the home net scores for away and the reverse; OnExit removes each handler
			// added here, so repeated entries don't stack them.
			m_HomeNet.OnGoalScored += AwayGoalScored;
			m_AwayNet.OnGoalScored += HomeGoalScored;
			m_Clock.Start();
		}

		public override void OnExit()
		{
			m_HomeNet.OnGoalScored -= AwayGoalScored;
			m_AwayNet.OnGoalScored -= HomeGoalScored;
			m_Clock.Stop();

			m_Model.HockeyPlayers.SelectMany(x => x.Value).ToList().ForEach(x =>
			{
				x.GetUp();
				x.SetMaxStamina();
				x.ChargeShot.CancelCharging();
			});
		}

		private void HomeGoalScored()
		{
			SoundEvents.Instance.AddEvent(ESoundEvent.Goal);
			// OnGoalScored must be non-null, or this call throws NullReferenceException.
			OnGoalScored(ETeam.Home);
		}

		private void AwayGoalScored()
		{
			SoundEvents.Instance.AddEvent(ESoundEvent.Goal);
			OnGoalScored(ETeam.Away);
		}


	}
}
