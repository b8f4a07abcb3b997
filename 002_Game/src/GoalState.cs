/*
 * Handles the pause after a goal. On entry it finds the scorer of the most recent goal and
 * disables all controls, and while running it keeps steering the scorer's team toward him.
 */
using System.Linq;
using Game.Physics;
using HockeyModules.DataModel;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class GoalState : StateMachine.State
	{
		private readonly GameEvents m_Events;
		private readonly GamePhysicsModel m_Model;
		private Dictionary<int, PlayerControls> m_Controls;
		private HockeyPlayerPhysics m_Scorer = null;
		private readonly SteeringBehavior m_Steering = new SteeringBehavior();

		public GoalState(GameEvents events, GamePhysicsModel model, Dictionary<int, PlayerControls> controls)
		{
			m_Events = events;
			m_Model = model;
			m_Controls = controls;
		}

		public override void Execute()
		{
			// Needs OnEnter first, since m_Scorer is null until then. Falling players are left
			// alone, and every other player on the scorer's team gets the sum of Evade from and
			// Arrive at the scorer.
			m_Model.HockeyPlayers[m_Scorer.Team].Where(p => p.State != EPlayerState.Falling).ToList().ForEach(p =>
				p.Push((m_Steering.Evade(p.Position, p.Velocity, m_Scorer.Position, m_Scorer.Velocity, 2, p.MaxSpeed)
					+ m_Steering.Arrive(m_Scorer.Position * 1, p.Position, p.Velocity, p.MaxSpeed, SteeringBehavior.Deceleration.fast))));
		}
			
		public override void OnEnter()
		{
			// Goals must be non-empty, and Single throws unless exactly one player across both
			// teams has the scorer's number.
			var goal = m_Events.Goals[m_Events.Goals.Count - 1];
			m_Scorer = m_Model.HockeyPlayers.SelectMany(x => x.Value)
				.Single(p => p.Number == goal.Scorer);
		
			m_Controls.Values.ToList().ForEach(x => x.Enabled = false);
			// Layers 8 and 9 equal the player and player-block layers in FaceoffState; OnExit
			// turns collisions between them back on.
			Physics2D.IgnoreLayerCollision(8, 9);
		}

		public override void OnExit()
		{
			m_Controls.Values.ToList().ForEach(x => x.Enabled = true);
			Physics2D.IgnoreLayerCollision(8, 9, false);
		}
	}
}
