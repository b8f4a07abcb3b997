/*
 * Lets each local controller join the room and pick a team on the team select screen. Pressing
 * UISubmit on an unused controller joins the room under the username plus a controller tag. On
 * success the controller id is mapped to the returned player id, which other code can look up
 * through the static helpers. Left and right then step a player between Away, Spectator and Home,
 * locking that player's input until the server answers. At most one action is handled per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using Rewired;
using HockeyModules.DataModel;
using Client;
using UnityEngine;

public class TeamSelectController : MonoBehaviour 
{
	/// <summary>
	/// Static so the lookup helpers work without an instance; each Awake starts it empty.
	/// </summary>
	static Dictionary<int, int> m_ControllerIdToGameIdMap = new Dictionary<int, int>();

	Dictionary<int, PlayerSelectModel> m_Players = new Dictionary<int, PlayerSelectModel>();

	private HashSet<int> m_ControllersInUse = new HashSet<int>();
	private HashSet<int> m_ControllerPressingDirection = new HashSet<int>();

	public static int GetControllerIdFromPlayerId(int playerId) 
	{
		// SingleOrDefault throws if two controllers map to the same player id; no match gives the
		// default pair and -1.
		var mapping = m_ControllerIdToGameIdMap.SingleOrDefault(x => x.Value == playerId);
		if (!mapping.Equals(default(KeyValuePair<int,int>)))
			return mapping.Key;
		return -1;
	}
	
	public static int GetPlayerIdFromControllerId(int controllerId)
	{
		int playerId = -1;
		if (!m_ControllerIdToGameIdMap.TryGetValue(controllerId, out playerId))
			playerId = -1;
		return playerId;
	}

	void Awake()
	{
		m_ControllerIdToGameIdMap = new Dictionary<int, int>();
		m_Players = new Dictionary<int, PlayerSelectModel>();
		foreach(var player in ClientApi.Cache.Players.Values)
		{
			// Players already in the cache get a controller id of -1 and are not in the controller
			// map, so no controller moves them.
			m_Players.Add(player.Id, new PlayerSelectModel(-1, player.Id, player.Team));
		}
	}


	class PlayerSelectModel
	{
		public int GameId = -1;
		public readonly int ControllerId;
		public bool InputLocked;
		public HockeyModules.ClientApi.CacheObjects.EPlayerTeam Team;

		public PlayerSelectModel(int controllerId, int gameId, HockeyModules.ClientApi.CacheObjects.EPlayerTeam team)
		{
			ControllerId = controllerId;
			GameId = gameId;
			Team = team;
		}
	}

	void Update()
	{
		foreach(var p in ReInput.players.Players)
		{
			var id = p.id;
			if (p.GetButtonDown("UISubmit") && !m_ControllersInUse.Contains(p.id))
			{
				JoinRoom(id);
				return;
			}
			int gameId = -1;
			if (m_ControllerIdToGameIdMap.TryGetValue(id, out gameId))
			{
				var player = m_Players[gameId];
				// Input locks while a team change is pending. A controller in the pressing set
				// must let the stick back inside ±0.3 before it can move again, so holding the
				// stick gives one step.
				if (!player.InputLocked && !m_ControllerPressingDirection.Contains(p.id))
				{
					// Left moves toward Away: Spectator joins Away and Home leaves to Spectator;
					// Right mirrors this toward Home.
					if (PressedLeft(p))
					{
						if (player.Team == EPlayerTeam.Spectator)
						{
							player.InputLocked = true;
							var gamePad = GetGamePad(id);
							ClientApi.JoinGame(gameId, gamePad, HockeyModules.DataModel.ETeam.Away, () => OnChangeTeamSuccess(gameId, EPlayerTeam.Away), () => OnChangeTeamFail(gameId), gamePad is KeyboardGamePad);
							return;
						}
						else if (player.Team == EPlayerTeam.Home)
						{
							player.InputLocked = true;
							ClientApi.LeaveGame(gameId, () => OnChangeTeamSuccess(gameId, EPlayerTeam.Spectator), () => OnChangeTeamFail(gameId));
							return;
						}
					}
					else if (PressedRight(p))
					{
						if (player.Team == EPlayerTeam.Spectator)
						{
							player.InputLocked = true;
							var gamePad = GetGamePad(id);
							ClientApi.JoinGame(gameId, gamePad, HockeyModules.DataModel.ETeam.Home, () => OnChangeTeamSuccess(gameId, EPlayerTeam.Home), () => OnChangeTeamFail(gameId), gamePad is KeyboardGamePad);
							return;
						}
						else if (player.Team == EPlayerTeam.Away)
						{
							player.InputLocked = true;
							ClientApi.LeaveGame(gameId, () => OnChangeTeamSuccess(gameId, EPlayerTeam.Spectator), () => OnChangeTeamFail(gameId));
							return;
						}
					}
				}
			}
			if ( p.GetAxis("UIHorizontal") < 0.3f && p.GetAxis("UIHorizontal") > -0.3f)
			{
				m_ControllerPressingDirection.Remove(p.id);
			}
		}
	}

	void JoinRoom(int controllerId)
	{
		m_ControllersInUse.Add(controllerId);
		// Ids below 1 get no tag, others get their id such as "(3)", and controller 8 gets "(kb)",
		// matching the keyboard pad chosen in GetGamePad.
		var description = controllerId < 1 ? string.Empty : "(" + controllerId + ")";
		if (controllerId == 8)
			description = "(kb)";
		ClientApi.JoinRoom(ServerSettings.Username + description, x => OnJoinRoomSuccess(controllerId, x.Id), () => OnJoinRoomFail(controllerId));
	}

	void OnJoinRoomSuccess(int controllerId, int gameId)
	{
		m_ControllerIdToGameIdMap.Add(controllerId, gameId);
		m_Players.Add(gameId, new PlayerSelectModel(controllerId, gameId, EPlayerTeam.Spectator));
	}

	void OnJoinRoomFail(int controllerId)
	{
		// Freeing the controller lets UISubmit try to join again.
		m_ControllersInUse.Remove(controllerId);
	}

	void OnChangeTeamSuccess(int gameId, EPlayerTeam team)
	{
		m_Players[gameId].Team = team;
		m_Players[gameId].InputLocked = false;
	}

	void OnChangeTeamFail(int gameId)
	{
		m_Players[gameId].InputLocked = false;
	}

	bool PressedLeft(Rewired.Player p)
	{
		if (p.GetAxis("UIHorizontal") < -0.5f)
		{
			m_ControllerPressingDirection.Add(p.id);
			return true;
		}
		return false;
	}

	bool PressedRight(Rewired.Player p)
	{
		if (p.GetAxis("UIHorizontal") > 0.5f)
		{
			m_ControllerPressingDirection.Add(p.id);
			return true;
		}
		return false;
	}

	IGamePad GetGamePad(int controllerId)
	{
		if (controllerId == 8)
			return new KeyboardGamePad(controllerId);
		return new XboxGamePad(controllerId);
	}
}
