// Stand-in for the Unity engine: logging, time, random numbers, the program's folders, resources,
// the serialization attributes and the local network address.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        // Nothing is drawn.
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>
    /// Set by PlayerLoop: inside FixedUpdate and the physics step deltaTime is fixedDeltaTime.
    /// </summary>
    public static partial class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static partial class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        public static float value { get { return (float)s_Random.NextDouble(); } }

        /// <summary>
        /// Both ends included.
        /// </summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>
        /// max excluded.
        /// </summary>
        public static int Range(int min, int max) { return min < max ? s_Random.Next(min, max) : min; }
    }

    public static partial class Application
    {
        private static string s_PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Hockey");

        /// <summary>
        /// The program's output folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// <summary>
        /// Settable here, so tests can point it at a folder of their own.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
            set { s_PersistentDataPath = value; }
        }
    }

    public partial class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    /// <summary>
    /// Resources/&lt;path&gt;.* in the program's output folder.
    /// </summary>
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null || typeof(T) != typeof(TextAsset))
                return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    public partial struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }

        /// <summary>
        /// 0: no port of its own; the system picks one.
        /// </summary>
        public int port { get { return 0; } }
    }

    public static partial class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}

namespace UnityEngine.Networking.Types
{
    /// <summary>
    /// Placeholder: the namespace is imported by the game server, nothing in it is used.
    /// </summary>
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}
