// Stand-in for the Unity engine: members the client adds to the engine's math, colours, random
// numbers, time, Instantiate, the Transform hierarchy and coroutines.
using System;

namespace UnityEngine
{
    public partial struct Vector2
    {
        /// <summary>
        /// Degrees, 0..180, without a sign.
        /// </summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            double d = Math.Sqrt(from.sqrMagnitude * (double)to.sqrMagnitude);
            return d < 1e-15 ? 0 : (float)(Math.Acos(Math.Clamp(Dot(from, to) / d, -1, 1)) * 180 / Math.PI);
        }
    }

    public partial struct Vector3
    {
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
    }

    public partial struct Quaternion
    {
        /// <summary>
        /// The shortest rotation that turns one direction into the other.
        /// </summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            var from = fromDirection.normalized;
            var to = toDirection.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                // Opposite: half a turn about any axis at right angles to both.
                var axis = Vector3.Cross(Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up, from).normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0);
            }
            var c = Vector3.Cross(from, to);
            var q = new Quaternion(c.x, c.y, c.z, 1 + dot);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
    }

    public partial struct Color
    {
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }

        /// <summary>
        /// Hue, saturation and value, each 0..1.
        /// </summary>
        public static Color HSVToRGB(float H, float S, float V)
        {
            float h = (H - (float)Math.Floor(H)) * 6;
            int sector = (int)h;
            float f = h - sector, p = V * (1 - S), q = V * (1 - S * f), t = V * (1 - S * (1 - f));
            switch (sector % 6)
            {
                case 0: return new Color(V, t, p);
                case 1: return new Color(q, V, p);
                case 2: return new Color(p, V, t);
                case 3: return new Color(p, q, V);
                case 4: return new Color(t, p, V);
                default: return new Color(V, p, q);
            }
        }
    }

    public static partial class Mathf
    {
        public static float Clamp01(float value) { return Math.Clamp(value, 0, 1); }

        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static partial class Random
    {
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
        }
    }

    public static partial class Time
    {
        /// <summary>
        /// The time of the latest fixed step.
        /// </summary>
        public static float fixedTime { get { return (float)(Math.Floor(time / fixedDeltaTime + 1e-4) * fixedDeltaTime); } }
    }

    public partial class Object
    {
        /// <summary>
        /// In world space the copy keeps the original's position and rotation; otherwise its local ones.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            var source = (original as GameObject ?? ((Component)(Object)original).gameObject).transform;
            return Clone(original, parent, instantiateInWorldSpace, source.position, source.rotation);
        }
    }

    public partial class Transform
    {
        /// <summary>
        /// Its place among its parent's children; a root has none.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
                return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Math.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }
    }

    public partial class MonoBehaviour
    {
        /// <summary>
        /// Stops coroutines started by method name; those started from an IEnumerator (all of them
        /// here) go on, as in the engine.
        /// </summary>
        public void StopCoroutine(string methodName) { }
    }
}
