using Game.Gameplay.AI;
using Game.Physics;
using static Game.StateMachine;
using HockeyModules.DataModel;
using UnityEngine;

internal class ReceivePass : State
{
	private const float CHASE_DISTANCE = 4f;

	private readonly PlayerAI m_AI;

	private readonly HockeyPlayerPhysics m_Player;

	private Vector m_PassVector;

	public ReceivePass(PlayerAI ai)
	{
		m_AI = ai;
		m_Player = ai.Player;
	}

	public void SetPassVector(Vector passVector)
	{
		m_PassVector = passVector;
	}

	public override void Execute()
	{
		// The receiver gives up once the team loses possession or another skater has become the
		// intended receiver.
		if (!m_AI.Team.HasPossession() || !(m_AI.Team.IntendedReceiver == m_AI))
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
		}
		else if (m_PassVector.Distance(m_Player.Position) < 1.0 && AIHelpers.CanShoot(m_Player) && m_Player.State == EPlayerState.Skating)
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.OneTimer);
		}
		else if (AIHelpers.DistanceFromPuck(m_Player) < CHASE_DISTANCE && m_Player.State == EPlayerState.Skating)
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.ChasePuck);
		}
		else
		{
			AIHelpers.SetArrivePoint(m_Player, m_PassVector);
		}
	}

	/// <summary>
	/// Entering claims the team's single intended-receiver slot, which keeps HasPossession true
	/// while the puck is loose; OnExit clears it again unless another skater has taken it.
	/// </summary>
	public override void OnEnter()
	{
		m_AI.Team.IntendedReceiver = m_AI;
	}

	public override void OnExit()
	{
		if (m_AI.Team.IntendedReceiver == m_AI)
			m_AI.Team.IntendedReceiver = null;
	}
}
