/*
 * Fills a box score view when the object is enabled: per-period goal tallies and totals for both
 * teams, hit counts, and a stat line of goals and assists per player. Everything is read from
 * ClientApi.Cache at that moment, so the view does not change while it stays enabled. Stat lines
 * come from two paths. The AI path matches game-state players to hockey players by number. The
 * multiplayer path builds lines from connected players and the credits on each goal event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using HockeyModules.DataModel;
using UnityEngine;

public class BoxscoreController : MonoBehaviour
{
    

	private BoxscoreView m_View;
	private static Dictionary<ERole, string> m_RoleLabelMap = new Dictionary<ERole, string>()
	{
		{ERole.Center, "Center"},
		{ERole.Right, "Winger"},
		{ERole.LeftDefense, "Left Defense"},
		{ERole.RightDefense, "Right Defense"}
	};
	public bool ShowPlayers = true;

	// Use this for initialization
	void Awake ()
	{
		m_View = GetComponent<BoxscoreView>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void SetBoxScore()
	{
		var tallies = new Dictionary<ETeam, int[]>()
		{
			{ETeam.Away, new int[3]},
			{ETeam.Home, new int[3]}
		};
		foreach (var goalEvent in ClientApi.Cache.Goals)
		{
			// Goals from period 4 and later fold into the third slot: period 1 goes to index 0,
			// and period 4 gives Min(3, 2) = 2.
			tallies[goalEvent.Scorer.Team][Math.Min(goalEvent.Period - 1, 2)]++;
		}

		for (int i = 0; i < tallies[ETeam.Away].Length; ++i)
		{
			m_View.SetPeriodTally(ETeam.Away, i, tallies[ETeam.Away][i]);
		}
		// Slot 3 of the view holds the sum of the three period slots.
		m_View.SetPeriodTally(ETeam.Away, 3, tallies[ETeam.Away].Sum(x => x));
		for (int i = 0; i < tallies[ETeam.Home].Length; ++i)
		{
			m_View.SetPeriodTally(ETeam.Home, i, tallies[ETeam.Home][i]);
		}
		m_View.SetPeriodTally(ETeam.Home, 3, tallies[ETeam.Home].Sum(x => x));

		var homeHits = 0;
		var awayHits = 0;
		foreach (var hit in ClientApi.Cache.Hits)
		{
			if (hit.Victim == null)
				continue;
			// Each hit counts for the hitter's team; hits with no victim are skipped.
			if (hit.Hitter.Team == ETeam.Home)
				homeHits++;
			if (hit.Hitter.Team == ETeam.Away)
				awayHits++;
		}
		m_View.SetHits(homeHits, awayHits);
	}

	private List<PlayerStatLineViewModel> GetMultiplayerStatLines()
	{
		// Keys join the team name and player id, e.g. Away and 5 give "Away5", so a player is
		// credited separately for each team they scored or assisted for.
		var statLines = new Dictionary<string, PlayerStatLineViewModel>();
		foreach (var player in ClientApi.Cache.Players.Values)
		{
			if (player.Team == EPlayerTeam.Spectator)
				continue;
		 	statLines.Add(player.Team+""+player.Id, new PlayerStatLineViewModel()
			{ 
				Assists = 0,
				Goals = 0,
			    Name = player.Name,
				Team = player.Team == EPlayerTeam.Away ? ETeam.Away : ETeam.Home
			});
		}
		foreach (var goalEvent in ClientApi.Cache.Goals)
		{
			PlayerStatLineViewModel vm;
			ETeam team = goalEvent.Scorer.Team;

			// Scorers and assisters missing from the player cache still get a line built from the
			// goal event, credited to the scoring team.
			if (goalEvent.PlayerScorer != null)
			{
				if (statLines.TryGetValue(team + "" + goalEvent.PlayerScorer.Id, out vm))
				{
					vm.Goals++;
				}
				else
				{
					statLines.Add(goalEvent.Scorer.Team + "" + goalEvent.PlayerScorer.Id, new PlayerStatLineViewModel()
					{
						Assists = 0,
						Goals = 1,
						Name =  goalEvent.PlayerScorer.Name,
						Team = team
					});
				}
			}
			if (goalEvent.PlayerAssist1 != null)
			{
				if (statLines.TryGetValue(team + "" + goalEvent.PlayerAssist1.Id, out vm))
				{
					vm.Assists++;
				}
				else
				{
					statLines.Add(team + "" + goalEvent.PlayerAssist1.Id, new PlayerStatLineViewModel()
					{
						Assists = 1,
						Goals = 0,
						Name = goalEvent.PlayerAssist1.Name,
						Team = team
					});
				}
			}
			if (goalEvent.PlayerAssist2 != null)
			{
				if (statLines.TryGetValue(team + "" + goalEvent.PlayerAssist2.Id, out vm))
				{
					vm.Assists++;
				}
				else
				{
					statLines.Add(team + "" + goalEvent.PlayerAssist2.Id, new PlayerStatLineViewModel()
					{
						Assists = 1,
						Goals = 0,
						Name = goalEvent.PlayerAssist2.Name,
						Team = team
					});
				}
			}
		}

		
		return statLines.Values.ToList();
	}

	private List<PlayerStatLineViewModel> GetStatLineViewModels()
	{
		var statLines = new List<PlayerStatLineViewModel>();
		// Each game-state player id is matched to the hockey player whose Number equals it; Single
		// throws unless exactly one matches.
		foreach (var player in ClientApi.Cache.GameState.Players.SelectMany(x => x.Value))
		{
			var hockeyPlayer = ClientApi.Cache.HockeyPlayers
								   .SelectMany(x => x.Value)
                                   .Single(x => x.Number == player.Id);
			var vm = new PlayerStatLineViewModel()
			{
				Goals = ClientApi.Cache.Goals.Where(x => x.Scorer.Number == player.Id).Count(), 
				Assists = ClientApi.Cache.Goals.Where(x => x.Assist1 != null && x.Assist1.Number == player.Id || x.Assist2 != null && x.Assist2.Number == player.Id).Count(),
				Team = hockeyPlayer.Team,
				Name = hockeyPlayer.Name
			};
			statLines.Add(vm);
		}

		return statLines;
	}

	void OnEnable()
	{
		// The AI flag picks which path builds the stat lines, and both the lines and the box score
		// are rebuilt on every enable.
		m_View.SetStatLines(ClientApi.Cache.AIEnabled ? GetStatLineViewModels() : GetMultiplayerStatLines());
		SetBoxScore();
	}
}
