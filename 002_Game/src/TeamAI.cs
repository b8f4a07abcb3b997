/*
 * Coordinates one team's skaters: each non-warmup Update classifies the puck's zone for this team,
 * picks a formation from that zone and possession, and gives every skater a mirrored home position
 * from AIConfig before running the AI of skaters the user has not selected. Incoming messages are
 * routed to the skater with the matching number, and pass requests are throttled to one per
 * second. Possession also counts a loose puck while a teammate holds the intended-receiver slot.
 */
using Game.Gameplay.AI;
using Game.Physics;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
	internal class TeamAI
	{
		/// <summary>
		/// Set and cleared by the ReceivePass state; HasPossession reads it.
		/// </summary>
		public PlayerAI IntendedReceiver;

		private HockeyPlayerPhysics m_ClosestToPuck;

		private readonly PuckPhysics m_Puck;

		private readonly ETeam m_Team;

		private readonly ETeam m_OtherTeam;

		private readonly float m_BreakoutSuccessLine = 2f;

		private EAIState m_State = EAIState.Defense;

		private List<PlayerAI> m_Players;

		private DateTime m_LastPassTime = DateTime.MinValue;

		private TimeSpan m_TimeBetweenPasses = TimeSpan.FromSeconds(1.0);

		/// <summary>
		/// Home and Away are used as -1 and +1 multipliers, mirroring the configured positions and
		/// the breakout line to the team's side of the rink.
		/// </summary>
		public TeamAI(GamePhysicsModel model, ETeam team, EGameDifficulty difficulty)
		{
			AIHelpers.SetModel(model);
			// Each skater AI gets a back-reference to this team, which its states use for
			// IntendedReceiver and HasPossession.
			m_Players = model.HockeyPlayers[team].Select((HockeyPlayerPhysics player) => new PlayerAI(this, player, difficulty)).ToList();
			m_Puck = model.Puck;
			m_Team = team;
			m_OtherTeam = ((m_Team == ETeam.Home) ? ETeam.Away : ETeam.Home);
			// Example: for the team whose value is -1, the 2-unit line becomes -2.
			m_BreakoutSuccessLine *= (float)team;
			// First() throws if the team has no skaters; this only seeds the value until the first
			// non-warmup Update.
			m_ClosestToPuck = m_Players.First().Player;
		}

		public void Update(List<HockeyPlayerPhysics> selectedPlayers, bool isWarmup = false)
		{
			// During warmup no formation or state machine runs: unselected skaters simply skate to
			// their Defense positions.
			if (isWarmup)
			{
				m_Players.ForEach(delegate(PlayerAI ai)
				{
					if (!selectedPlayers.Contains(ai.Player))
					{
						AIHelpers.SetArrivePoint(ai.Player, AIConfig.Instance.Positions[EAIState.Defense][ai.Player.Role].FromUnityVector() * (int)m_Team);
					}
				});
				return;
			}
			EZone zone = AIHelpers.GetZone(m_Team, m_Puck.Position);
			if (HasPossession())
			{
				// With the puck the formation runs ahead of the zone (Defense to Breakout, Neutral
				// to Forecheck); without it, behind (Neutral to Breakout, Offense to Forecheck).
				switch (zone)
				{
				case EZone.Defense:
					m_State = EAIState.Breakout;
					break;
				case EZone.Neutral:
					m_State = EAIState.Forecheck;
					break;
				case EZone.Offense:
					m_State = EAIState.Offense;
					break;
				}
			}
			else
			{
				switch (zone)
				{
				case EZone.Defense:
					m_State = EAIState.Defense;
					break;
				case EZone.Neutral:
					m_State = EAIState.Breakout;
					break;
				case EZone.Offense:
					m_State = EAIState.Forecheck;
					break;
				}
			}
			m_ClosestToPuck = AIHelpers.GetClosestToPuck(m_Team);
			m_Players.ForEach(delegate(PlayerAI ai)
			{
				// Home positions are refreshed for every skater, selected or not, but only
				// unselected skaters run their AI.
				ai.SetHomePosition(AIConfig.Instance.Positions[m_State][ai.Player.Role].FromUnityVector() * (int)m_Team);
				if (!selectedPlayers.Contains(ai.Player))
				{
					ai.Update();
				}
			});
		}

		public void ReceiveMessage(MessageRouter.EMessageType msgType, int playerId, object[] data)
		{
			// Single throws if no skater, or more than one, has that number.
			PlayerAI player = m_Players.Single((PlayerAI p) => p.Player.Number == playerId);
			switch (msgType)
			{
			case MessageRouter.EMessageType.ReceivePass:
				player.ReceivePass((Vector)data[0], (Vector)data[1]);
				break;
			case MessageRouter.EMessageType.RequestPass:
				// Requests arriving within m_TimeBetweenPasses of the last accepted one are
				// dropped, not queued.
				if (m_LastPassTime + m_TimeBetweenPasses < DateTime.UtcNow)
				{
					m_LastPassTime = DateTime.UtcNow;
					player.RespondToPassRequest((HockeyPlayerPhysics)data[0]);
				}
				break;
			}
		}

		public bool HasPossession()
		{
			// A loose puck still counts as this team's while a teammate waits on a pass.
			if (m_Puck.Owner == null && IntendedReceiver != null)
			{
				return true;
			}
			return AIHelpers.GetControllingTeam() == m_Team;
		}

		public bool IsClosestToPuck(HockeyPlayerPhysics player)
		{
			// Compares by player number rather than by object reference.
			return m_ClosestToPuck.Number == player.Number;
		}
	}
}
