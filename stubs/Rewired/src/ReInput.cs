// Stand-in for the Rewired input library: players 0-8 (8 is the keyboard) whose actions are read by
// name. No device is read here: every button and axis is idle until a caller sets it (SetButton,
// SetAxis), as a pad or key would. Maps are switched on and off by category: the "UI..." actions
// belong to the "Menu" maps, all others to the "Gameplay" maps; an action whose maps are off reads
// idle. All maps start on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; private set; } = new PlayerHelper();

        /// <summary>
        /// For tests: fresh players, every action idle and every map on.
        /// </summary>
        public static void Reset() { players = new PlayerHelper(); }
    }

    public sealed class PlayerHelper
    {
        private readonly List<Player> m_Players = Enumerable.Range(0, 9).Select(x => new Player(x)).ToList();

        public IList<Player> AllPlayers { get { return m_Players.AsReadOnly(); } }

        public IList<Player> Players { get { return m_Players.AsReadOnly(); } }

        /// <summary>
        /// Null for an id that no player has.
        /// </summary>
        public Player GetPlayer(int playerId) { return m_Players.FirstOrDefault(x => x.id == playerId); }
    }

    public sealed class Player
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        // The frame in which each action's value was first seen changed.
        private readonly Dictionary<string, int> m_ChangedFrame = new Dictionary<string, int>();
        internal readonly HashSet<string> m_DisabledCategories = new HashSet<string>();

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }

        public ControllerHelper controllers { get; private set; }

        /// <summary>
        /// For tests: holds a button down (true) or lets it go. The change is seen from the next frame.
        /// </summary>
        public void SetButton(string actionName, bool down) { SetAxis(actionName, down ? 1 : 0); }

        /// <summary>
        /// For tests: moves an axis (-1..1). The change is seen from the next frame.
        /// </summary>
        public void SetAxis(string actionName, float value)
        {
            if (value == Value(actionName))
                return;
            m_Values[actionName] = value;
            m_ChangedFrame[actionName] = Time.frameCount + 1;
        }

        public float GetAxis(string actionName)
        {
            return m_DisabledCategories.Contains(Category(actionName)) ? 0 : Value(actionName);
        }

        public Vector2 GetAxis2D(string xAction, string yAction) { return new Vector2(GetAxis(xAction), GetAxis(yAction)); }

        public bool GetButton(string actionName) { return GetAxis(actionName) != 0; }

        public bool GetButtonDown(string actionName) { return GetButton(actionName) && ChangedThisFrame(actionName); }

        public bool GetButtonUp(string actionName)
        {
            return !m_DisabledCategories.Contains(Category(actionName)) && !GetButton(actionName) && ChangedThisFrame(actionName);
        }

        private float Value(string actionName)
        {
            float value;
            return m_Values.TryGetValue(actionName, out value) ? value : 0;
        }

        private bool ChangedThisFrame(string actionName)
        {
            int frame;
            return m_ChangedFrame.TryGetValue(actionName, out frame) && frame == Time.frameCount;
        }

        private static string Category(string actionName) { return actionName.StartsWith("UI") ? "Menu" : "Gameplay"; }

        public sealed class ControllerHelper
        {
            private readonly List<Joystick> m_Joysticks = new List<Joystick>();

            internal ControllerHelper(Player player) { maps = new MapHelper(player); }

            /// <summary>
            /// Empty: no pad is plugged in unless a caller adds one.
            /// </summary>
            public IList<Joystick> Joysticks { get { return m_Joysticks.AsReadOnly(); } }

            public MapHelper maps { get; private set; }

            public void AddController(Joystick joystick, bool removeFromOtherPlayers) { m_Joysticks.Add(joystick); }

            public sealed class MapHelper
            {
                private readonly Player m_Player;

                internal MapHelper(Player player) { m_Player = player; }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    if (state)
                        m_Player.m_DisabledCategories.Remove(categoryName);
                    else
                        m_Player.m_DisabledCategories.Add(categoryName);
                }
            }
        }
    }

    /// <summary>
    /// A pad: its motors keep the level last set until stopped or, when set for a time, until it ends.
    /// </summary>
    public sealed class Joystick
    {
        private readonly float[] m_Levels;
        private readonly float[] m_Until;

        public Joystick(int vibrationMotorCount)
        {
            m_Levels = new float[vibrationMotorCount];
            m_Until = new float[vibrationMotorCount];
        }

        public bool supportsVibration { get { return m_Levels.Length > 0; } }

        public int vibrationMotorCount { get { return m_Levels.Length; } }

        public float GetVibration(int motorIndex) { return Time.time < m_Until[motorIndex] ? m_Levels[motorIndex] : 0; }

        public void SetVibration(int motorIndex, float motorLevel) { SetVibration(motorIndex, motorLevel, float.PositiveInfinity); }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            m_Levels[motorIndex] = Mathf.Clamp01(motorLevel);
            m_Until[motorIndex] = Time.time + duration;
        }

        public void StopVibration() { System.Array.Clear(m_Until, 0, m_Until.Length); }
    }

    public interface IControllerTemplate { }

    public interface IControllerTemplateAxis { }
}

namespace Rewired.Integration.UnityUI
{
    /// <summary>
    /// The UI input module on the EventSystem. Nothing is drawn or clicked here; callers turn it on
    /// and off.
    /// </summary>
    public class RewiredStandaloneInputModule : UnityEngine.EventSystems.BaseInputModule { }
}
