/*
 * Hosts a GameServer inside a Unity scene. Start builds a Configuration and then starts the
 * server. With no graphics device the Configuration is read from a JSON file in streaming assets;
 * otherwise it is copied from the static ServerSettings. FixedUpdate ticks the server once per
 * physics step, and OnDestroy stops it. Player names come from league save data in league games,
 * or from NameGenerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Client;
using Game;
using HockeyModules.DataModel;
using HockeyModules.Server;
using Newtonsoft.Json;
using UnityEngine;

public class Server : MonoBehaviour {

    private GameServer m_Server;

	// Use this for initialization
	void Start ()
    {
        // A new GUID is made on each start, before the config is built. The non-headless branch
        // copies it into AdminPassword, while the headless branch takes AdminPassword from the
        // file.
        ServerSettings.Password = Guid.NewGuid().ToString();
	    var config = IsHeadlessMode()
            ? LoadFromFile()
	        : new Configuration()
	        {
	            AdminPassword = ServerSettings.Password,
                ServerName = ServerSettings.ServerName,
                BroadcastServer = ServerSettings.Broadcast,
                AIEnabled = ServerSettings.AIEnabled,
                Difficulty = ServerSettings.Difficulty,
                HomeTeam = ServerSettings.HomeTeam,
                AwayTeam = ServerSettings.AwayTeam,
                HomeTeamNames = GetPlayerNames(ETeam.Home),
                AwayTeamNames = GetPlayerNames(ETeam.Away),
                ListServer = ServerSettings.ListGame
            };

        m_Server = new GameServer(config);
        m_Server.Start();
        ServerSettings.SetCurrentServer(m_Server.Id, true);
    }

    private Configuration LoadFromFile() {
	    var json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "server_settings.json"));
	    var config = JsonConvert.DeserializeObject<Configuration>(json);
	    var homeTeam = new Dictionary<ERole, string>();
	    var awayTeam = new Dictionary<ERole, string>();
	    // Adds one generated name per ERole value for each team. The assignments below replace any
	    // team names the JSON file supplied.
	    foreach (ERole role in Enum.GetValues(typeof(ERole))) {
	        homeTeam.Add(role, NameGenerator.GetName().FullName);
	        awayTeam.Add(role, NameGenerator.GetName().FullName);
	    }

	    config.HomeTeamNames = homeTeam;
	    config.AwayTeamNames = awayTeam;
	    return config;
	}

    void FixedUpdate ()
	{
	    // m_Server stays null if Start threw, for example when the settings file is missing, so
	    // ticking is skipped.
	    if (m_Server != null) {
	        m_Server.Tick();
	    }
	}

	void Update() {

	}

    void OnDestroy()
    {
        if (m_Server != null) {
            m_Server.Stop();
        }
    }

    public static bool IsHeadlessMode()
    {
        // Unity reports a Null graphics device when the player runs without graphics, such as a
        // batch-mode server.
        return SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null;
    }

    private Dictionary<ERole, string> GetPlayerNames(ETeam team) {
	    if (ServerSettings.IsLeagueGame) {
	        // Any team value other than Away reads the home team's roster, keyed by that team's
	        // name.
	        return LeagueSaveData.GetPlayersByTeam(team == ETeam.Away
	            ? ServerSettings.AwayTeam.Name
	            : ServerSettings.HomeTeam.Name);
	    } else {
	        Dictionary<ERole, string> players = new Dictionary<ERole, string>();
	        foreach (ERole role in Enum.GetValues(typeof(ERole))) {
	            players.Add(role, NameGenerator.GetName().FullName);
	        }

	        return players;
	    }
	}
}
