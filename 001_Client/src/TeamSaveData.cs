/*
 * Keeps the teams in a static dictionary keyed by team name and stores them as JSON in teams.json
 * under the app's persistent data folder. Reading Teams loads the file when the dictionary is
 * empty. A failed or too-short load falls back to the built-in teams and writes them out. Each
 * add, delete or restore rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;

public class TeamSaveData
{
	private static Dictionary<string, Team> m_Teams = new Dictionary<string, Team>();

	/// <summary>
	/// Holds the path once SaveDataPath has built it on its first read.
	/// </summary>
	private static string __sdp;

	private static string SaveDataPath
	{
		get
		{
			if (String.IsNullOrEmpty(__sdp))
			{
				__sdp = Path.Combine(Application.persistentDataPath, "teams");
			}

			return __sdp;
		}
	}

	public static Dictionary<string, Team> Teams
	{
		get
		{
			// Because an empty list counts as not loaded, deleting every team makes the next read
			// fall back to the defaults: the saved file then has fewer than two teams, and
			// TryLoadTeams throws.
			if (m_Teams.Count < 1)
			{
				Debug.LogWarning("Found no teams when accessing loaded team list. Reloading teams...");
				LoadTeams();
			}

			return m_Teams;
		}
	}

	public static void WriteTeamsToDisk()
	{
		string path = Path.Combine(SaveDataPath, "teams.json");
		// CreateDirectory does nothing if the folder exists, and File.CreateText replaces any
		// earlier file.
		Directory.CreateDirectory(SaveDataPath);
		using (StreamWriter writer = File.CreateText(path))
		{
			string json = JsonConvert.SerializeObject(m_Teams);
			writer.Write(json);
		}
	}

	public static Team GetEmptyTeam()
	{
		Debug.Log("Loading empty team");
		return new Team(String.Empty, new TeamColor(1f, 1f, 1f), new TeamColor(1f, 1f, 1f), new TeamColor(1f, 1f, 1f));
	}

	public static void LoadTeams()
	{
		try
		{
			TryLoadTeams();
		}
		catch (Exception e)
		{
			Debug.LogError("Error loading teams: " + e.Message);
			// A missing file, unreadable JSON or too few teams all land here, which replaces the
			// list with the defaults and saves them.
			m_Teams = LoadDefaultTeams();
			WriteTeamsToDisk();
		}
	}

	private static void TryLoadTeams()
	{
		string path = Path.Combine(SaveDataPath, "teams.json");
		string json = File.ReadAllText(path);
		m_Teams = JsonConvert.DeserializeObject<Dictionary<string, Team>>(json);
		if (m_Teams.Count < 2)
		{
			// We shouldn't technically be able to input less than two teams, so this must be invalid save data
			throw new Exception("Not enough teams in teams.json");
		}
	}

	public static void RestoreDefaultTeams()
	{
		// Defaults overwrite teams of the same name, and teams with other names are kept.
		foreach (KeyValuePair<string, Team> teamPair in LoadDefaultTeams())
		{
			m_Teams[teamPair.Key] = teamPair.Value;
		}

		WriteTeamsToDisk();
	}

	private static Dictionary<string, Team> LoadDefaultTeams()
	{
		var team1 = new Team("The Ice Hogs", new TeamColor(0.1330f, 0.7529f, 1f), new TeamColor(0.5254f, 0.7098f, 0.7921f), new TeamColor(0.1254f, 0.3882f, 0.5058f));
		var team2 = new Team("The Mud Men", new TeamColor(0.7294f, 0.2274f, 0.2156f), new TeamColor(0.8000f, 0.7725f, 0.7254f), new TeamColor(0.3254f, 0.0745f, 0.1176f));
		var team3 = new Team("The Seagulls", new TeamColor(0.9649381f, 0.84712183f, 0.68453544f), new TeamColor(0.18263812f, 0.25332797f, 0.3452247f), new TeamColor(0.03418972f, 0.24625899f, 0.47010997f));
		var team7 = new Team("The Highlanders", new TeamColor(0.11666102f, 0.17792542f, 0.26982218f), new TeamColor(0.24390271f, 0.3640752f, 0.46304095f), new TeamColor(0.053040374f, 0.06717837f, 0.13079898f));
		var team8 = new Team("The Heat", new TeamColor(0.8282712f, 0.38056943f, 0.20855781f), new TeamColor(0.9696508f, 0.797639f, 0.08602882f), new TeamColor(0.53137434f, 0.557294f, 0.5337308f));
		var team9 = new Team("The Rowing Oaks", new TeamColor(0.29338560f, 0.682179f, 0.3216615f), new TeamColor(0.2745349f, 0.20855781f, 0.11430477f), new TeamColor(0.4866042f, 0.6986734f,0.8541909f));

		// Add throws on a repeated key, so the default team names must differ.
		return new Dictionary<string, Team>()
		{
			{team1.Name, team1},
			{team2.Name, team2},
			{team3.Name, team3},
			{team7.Name, team7},
			{team8.Name, team8},
			{team9.Name, team9},
		};
	}

	public static void DeleteTeam(string name)
	{
		m_Teams.Remove(name);

		WriteTeamsToDisk();
	}

	public static void AddTeam(Team team)
	{
		// Assigning through the indexer replaces a team with the same name rather than throwing.
		m_Teams[team.Name] = team;

		WriteTeamsToDisk();
	}
}
