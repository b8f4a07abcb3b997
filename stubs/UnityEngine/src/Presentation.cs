// Stand-in for the Unity engine's presentation: Animator, SpriteRenderer, TextMesh, ParticleSystem,
// AudioSource and AudioClip. Nothing is drawn or heard: each component holds the values set on it
// (an Animator its parameters, an AudioSource whether it plays).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, object> m_Parameters;

        public float speed { get; set; } = 1;

        private Dictionary<string, object> Parameters { get { return m_Parameters ?? (m_Parameters = new Dictionary<string, object>()); } }

        /// <summary>
        /// No states are run here.
        /// </summary>
        public void Play(string stateName) { }

        public void SetBool(string name, bool value) { Parameters[name] = value; }

        public void SetFloat(string name, float value) { Parameters[name] = value; }

        public void SetInteger(string name, int value) { Parameters[name] = value; }

        /// <summary>
        /// Stays set: no transition consumes it here.
        /// </summary>
        public void SetTrigger(string name) { Parameters[name] = true; }

        public bool GetBool(string name) { return Get<bool>(name); }

        public float GetFloat(string name) { return Get<float>(name); }

        public int GetInteger(string name) { return Get<int>(name); }

        private T Get<T>(string name)
        {
            object value;
            return Parameters.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }

    public partial class SpriteRenderer : Component
    {
        public bool flipX { get; set; }

        public int sortingOrder { get; set; }
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public partial class ParticleSystem : Component
    {
        private float m_VelocityXMultiplier = 1;

        public float emissionRate { get; set; }

        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        /// <summary>
        /// A handle, as in the engine: setting through a copy sets the system's value.
        /// </summary>
        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem m_System;

            internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }

            public float xMultiplier
            {
                get { return m_System.m_VelocityXMultiplier; }
                set { m_System.m_VelocityXMultiplier = value; }
            }
        }
    }

    /// <summary>
    /// A blank placeholder for a sound.
    /// </summary>
    public partial class AudioClip : Object { }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1;

        public bool loop { get; set; }

        /// <summary>
        /// From Play to Stop: a placeholder clip never ends.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Placeholder: the namespace is imported by the skater view, nothing in it is used.
    /// </summary>
    public partial class AudioMixer : Object { }
}
