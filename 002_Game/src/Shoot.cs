/*
 * Shooting AI state: entering starts a charge, and Execute fires at the net once the charge
 * reaches 1 or the skater is threatened, then returns home.
 */
using Game.Gameplay.AI;
using Game.Physics;
using static Game.StateMachine;
using HockeyModules.DataModel;
using UnityEngine;

internal class Shoot : State
{
	private readonly PlayerAI m_AI;

	private readonly HockeyPlayerPhysics m_Player;

	public Shoot(PlayerAI ai)
	{
		m_AI = ai;
		m_Player = ai.Player;
	}

	public override void Execute()
	{
		if (m_Player.State != EPlayerState.Shooting)
		{
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
		}
		else if (m_Player.Charge >= 1f || AIHelpers.IsThreatened(m_Player))
		{
			AIHelpers.ShootAtNet(m_Player);
			m_AI.ChangeState(PlayerAIStateMachine.ECommand.ReturnHome);
		}
	}

	public override void OnEnter()
	{
		m_Player.ChargeShot.StartCharging();
	}

	public override void OnExit()
	{
		// Cancels only a shot still charging, such as when the state is left before firing.
		if (m_Player.State == EPlayerState.Shooting)
		{
			m_Player.CancelShot();
		}
	}
}
