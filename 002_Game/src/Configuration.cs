/*
 * Holds the settings a game server starts with: optional team and per-role name overrides, period
 * length, broadcast and listing switches, master and game server ports, server name, AI switch and
 * difficulty. GameController reads it once, in its constructor.
 */
using HockeyModules.DataModel;
using System;
using System.Collections.Generic;

namespace Game
{
    public class Configuration
    {
        public Team HomeTeam;
        public Team AwayTeam;
        /// <summary>
        /// GameController indexes this by each roster player's role, so every role on the team must
        /// be a key.
        /// </summary>
        public Dictionary<ERole, string> HomeTeamNames;
        public Dictionary<ERole, string> AwayTeamNames;
        /// <summary>
        /// EndPeriodState resets the clock to this length when a new period begins.
        /// </summary>
        public TimeSpan PeriodLength = TimeSpan.FromMinutes(2);
        public bool BroadcastServer = true;
        public bool ListServer = true;
        /// <summary>
        /// The setting HOCKEY_MASTER_SERVER_IP replaces the written address.
        /// </summary>
        public string MasterServerIP = System.Environment.GetEnvironmentVariable("HOCKEY_MASTER_SERVER_IP") ?? "203.0.113.10";
        public int MasterServerPort = 14343;
        public int GameServerPort = 14242;
        public string ServerName = "Test Server";
        /// <summary>
        /// A new random GUID string for each Configuration instance.
        /// </summary>
        public string AdminPassword = Guid.NewGuid().ToString();
        public bool AIEnabled = false;
        public EGameDifficulty Difficulty = EGameDifficulty.Normal;



    }
}
