// Stand-in for the Unity engine: scenes. Scenes are not files here: the host registers a build
// action for each scene name, and LoadScene runs it at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public partial struct Scene
    {
        internal int m_Handle;

        public string name { get; internal set; }

        public bool isLoaded { get { int handle = m_Handle; return SceneManager.s_Loaded.Any(x => x.m_Handle == handle); } }

        public bool IsValid() { return name != null; }
    }

    public static partial class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, LoadSceneMode>> s_Queued = new List<KeyValuePair<string, LoadSceneMode>>();
        internal static readonly List<Scene> s_Loaded = new List<Scene>();
        private static Scene s_Active;
        private static int s_NextHandle = 1;
        private static int s_Building;

        /// <summary>
        /// For the host: the action that builds the named scene's objects (it stands for the scene
        /// file). Registering a name again replaces its action.
        /// </summary>
        public static void Register(string sceneName, Action build)
        {
            s_Builders[sceneName] = build;
        }

        /// <summary>
        /// Loads at the start of the next frame. Single first destroys every object that is not kept
        /// by DontDestroyOnLoad; Additive keeps them.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            s_Queued.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static Scene GetActiveScene() { return s_Active; }

        internal static int TargetHandle { get { return s_Building != 0 ? s_Building : s_Active.m_Handle; } }

        internal static Scene GetScene(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
                return new Scene { m_Handle = handle, name = "DontDestroyOnLoad" };
            return s_Loaded.FirstOrDefault(x => x.m_Handle == handle);
        }

        internal static void LoadQueued()
        {
            var queued = s_Queued.ToArray();
            s_Queued.Clear();
            foreach (var load in queued)
                Load(load.Key, load.Value);
        }

        internal static void Reset()
        {
            s_Queued.Clear();
            s_Loaded.Clear();
            s_Active = default(Scene);
            s_Building = 0;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            Action build;
            if (!s_Builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: the host registered no scene of that name.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in PlayerLoop.Objects.Where(x => x.transform.m_Parent == null && x.m_SceneHandle != DontDestroyOnLoadHandle))
                    PlayerLoop.DestroyNow(go, true);
                s_Loaded.Clear();
            }
            var scene = new Scene { m_Handle = s_NextHandle++, name = sceneName };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || !s_Active.IsValid())
                s_Active = scene;
            int outer = s_Building;
            s_Building = scene.m_Handle;
            PlayerLoop.BeginLoad();
            try
            {
                build();
            }
            finally
            {
                s_Building = outer;
                PlayerLoop.EndLoad();
            }
        }
    }
}
