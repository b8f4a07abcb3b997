// Plain stand-in for the Steam client library (Steamworks): Steam is not running here. The called
// members exist and only keep their values; nothing is sent anywhere. A join request that Steam
// would deliver can be raised with Callback<T>.Raise.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>
        /// The rich presence this user has set (key "connect" holds a joinable server id).
        /// </summary>
        public static readonly Dictionary<string, string> RichPresence = new Dictionary<string, string>();

        public static string GetPersonaName() { return Environment.UserName; }

        public static bool SetRichPresence(string key, string value)
        {
            RichPresence[key] = value;
            return true;
        }

        public static void ClearRichPresence() { RichPresence.Clear(); }
    }

    /// <summary>
    /// A friend asked to join this user's game through its "connect" rich presence.
    /// </summary>
    public struct GameRichPresenceJoinRequested_t
    {
        public ulong m_steamIDFriend;
        public string m_rgchConnect;
    }

    /// <summary>
    /// A handler for one kind of Steam callback, registered from Create until Dispose.
    /// </summary>
    public sealed class Callback<T> : IDisposable
    {
        private static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();
        private readonly Action<T> m_Handler;

        private Callback(Action<T> handler) { m_Handler = handler; }

        public static Callback<T> Create(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            s_Registered.Add(callback);
            return callback;
        }

        public void Dispose() { s_Registered.Remove(this); }

        /// <summary>
        /// For tests: delivers the callback, as Steam would, to every registered handler.
        /// </summary>
        public static void Raise(T data)
        {
            foreach (var callback in s_Registered.ToArray())
                callback.m_Handler(data);
        }
    }
}
