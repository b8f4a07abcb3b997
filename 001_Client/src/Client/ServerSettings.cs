/*
 * Keeps process-wide settings for the game the player hosts or joins in static fields. The
 * visibility flags and current-server state are read-only from outside and change only through
 * SetGameVisibility and SetCurrentServer. This keeps the three visibility flags in one of the
 * preset combinations.
 */
using System.Collections.Generic;
using HockeyModules.DataModel;
using Game;

namespace Client
{
    public static class ServerSettings
    {
        public static string Username;
        public static string Password;
        /// <summary>
        /// Username is still null here; Startup names the server after the player once it is set.
        /// </summary>
        public static string ServerName = !string.IsNullOrEmpty(Username) ? Username + "'s Hockey Server" : "Hockey Server";
        public static bool IsAdmin = false;
        public static bool AIEnabled = true;
        public static EGameDifficulty Difficulty = EGameDifficulty.Easy;

        private static bool m_Broadcast = false;
        private static bool m_ListGame = false;
        private static bool m_Joinable = false;
        private static bool m_IsHosting = false;
        /// <summary>
        /// -1 until SetCurrentServer is called.
        /// </summary>
        private static long m_CurrentServer = -1;

        public static long CurrentServer { get { return m_CurrentServer; } }
        public static bool Broadcast { get { return m_Broadcast; } }
        public static bool IsHosting { get { return m_IsHosting; } }
        public static bool Joinable { get { return m_Joinable; } }
        public static bool ListGame { get { return m_ListGame; } }

        public static Team HomeTeam;
        public static Team AwayTeam;

        public static Dictionary<ERole, string> HomeNames;
        public static Dictionary<ERole, string> AwayNames;

        /// <summary>
        /// Public turns on all three flags. Friends broadcasts and allows joining but keeps the
        /// game out of the list. Private turns all three off. Any other enum value leaves the flags
        /// as they were.
        /// </summary>
        public static void SetGameVisibility(EGameVisibility visibility)
        {
            switch (visibility)
            {
                case EGameVisibility.Public:
                    m_Broadcast = true;
                    m_Joinable = true;
                    m_ListGame = true;
                    break;
                case EGameVisibility.Friends:
                    m_Broadcast = true;
                    m_Joinable = true;
                    m_ListGame = false;
                    break;
                case EGameVisibility.Private:
                    m_Broadcast = false;
                    m_Joinable = false;
                    m_ListGame = false;
                    break;
            }
        }

        /// <summary>
        /// Sets the server id and the hosting role together in one call.
        /// </summary>
        public static void SetCurrentServer(long serverId, bool isHosting)
        {
            m_CurrentServer = serverId;
            m_IsHosting = isHosting;
        }

        /// <summary>
        /// Used to get whether or not this is a game is league game, as opposed to a quick match.
        /// </summary>
        public static bool IsLeagueGame = false;

    } // end ServerSettings class

} // end namespace
