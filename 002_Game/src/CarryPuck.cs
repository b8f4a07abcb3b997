/*
 * Puck-carrying AI state: the skater steers toward an attacking spot picked by a grid search,
 * repeating that search at most about once per second. Losing control of the puck hands off to
 * ReturnHome, and getting within one unit of the spot hands off to Shoot. OnEnter stops the skater
 * and picks a spot at once, and AttemptPass tells the target's team about a pass before releasing
 * the puck.
 */
using Game.Gameplay.AI;
using Game.Physics;
using static Game.StateMachine;
using HockeyModules.DataModel;
using System;
using UnityEngine;

internal class CarryPuck : State
{
	private readonly PlayerAI m_AI;

	private readonly HockeyPlayerPhysics m_Player;

	private Vector m_Destination;

	/// <summary>
	/// MinValue makes the first timing check in Execute pass at once, even if OnEnter has not set
	/// it.
	/// </summary>
	private DateTime m_LastLooked = DateTime.MinValue;

	private TimeSpan m_LookFrequency = TimeSpan.FromSeconds(1.0);

	public CarryPuck(PlayerAI ai)
	{
		m_AI = ai;
		m_Player = ai.Player;
		m_Destination = m_AI.HomePosition;
	}

	public override void Execute()
	{
		if (!AIHelpers.IsControllingPuck(m_Player))
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
			return;
		}
		if (Vector.Distance(m_Destination, m_Player.Position) < 1.0)
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.Shoot);
			return;
		}
		// Re-scans only after more than m_LookFrequency has passed since the last scan, so the
		// target spot changes at most about once per second.
		if (m_LastLooked + m_LookFrequency < DateTime.UtcNow)
		{
			m_Destination = LookForDestination();
			m_LastLooked = DateTime.UtcNow;
		}
		AIHelpers.SetArrivePoint(m_Player, m_Destination);
	}

	public override void OnEnter()
	{
		m_Player.SetMoveVector(Vector.Zero);
		m_Destination = LookForDestination();
		m_LastLooked = DateTime.UtcNow;
	}

	public override void OnExit()
	{
	}

	public void AttemptPass(HockeyPlayerPhysics target)
	{
		if (target != null)
		{
			Vector passVector = AIHelpers.FindSafePassVector(m_Player, target);
			// The data array carries the passer's position first and the pass vector second, the
			// order TeamAI.ReceiveMessage casts them in.
			MessageRouter.Instance.SendMessage(m_Player.Team, MessageRouter.EMessageType.ReceivePass, target.Number, new object[] { m_Player.Position, passVector });
			m_Player.Pass(passVector);
		}
	}

	/// <summary>
	/// Scans a grid with y from -12 to 12 and x across 10 to 25 units on the attacking side
	/// (positive x for Home, negative for Away) in steps of 2, keeping the top-scoring spot.
	/// </summary>
	public Vector LookForDestination()
	{
		Vector bestSpot = m_Player.Position;
		// With a start of -1, any spot scoring above -1 replaces the player's own position, which
		// is returned only if none does.
		float bestScore = -1f;
		for (int i = -12; i <= 12; i += 2)
		{
			if (m_Player.Team == ETeam.Home)
			{
				for (int j = 25; j >= 10; j -= 2)
				{
					Vector spot = new Vector(j, i, 0.0);
					float offensiveSpotScore = AIHelpers.GetOffensiveSpotScore(spot, m_Player.Team);
					// The strict comparison keeps the first of equal scores, and both loops start
					// at an x magnitude of 25, so ties favor the spot farthest up the ice.
					if (offensiveSpotScore > bestScore)
					{
						bestSpot = spot;
						bestScore = offensiveSpotScore;
					}
				}
				continue;
			}
			for (int j = -25; j <= -10; j += 2)
			{
				Vector spot = new Vector(j, i, 0.0);
				float offensiveSpotScore = AIHelpers.GetOffensiveSpotScore(spot, m_Player.Team);
				if (offensiveSpotScore > bestScore)
				{
					bestSpot = spot;
					bestScore = offensiveSpotScore;
				}
			}
		}
		return bestSpot;
	}
}
