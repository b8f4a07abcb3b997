// Stand-in for the Unity engine: the player loop. It wakes and starts scripts, runs FixedUpdate and
// the 2D physics every Time.fixedDeltaTime of real time, then Update, coroutines and LateUpdate.
// The host and the tests drive it: Step() runs one frame, Run() runs frames until a condition,
// Reset() clears every scene between tests, CreatePrefab() makes a template outside all scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_FixedTime;
        private static double s_LastFrame;
        private static int s_Loading;

        internal static IEnumerable<GameObject> Objects { get { return s_Objects.ToArray(); } }

        /// <summary>
        /// One frame: pending scene loads, Start, each FixedUpdate that real time has come to (each
        /// followed by a physics step), Update, coroutines, LateUpdate, then the queued Destroys.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            SceneManager.LoadQueued();
            double now = s_Clock.Elapsed.TotalSeconds;
            // As the engine's maximum delta time: a stalled loop skips time rather than piling up steps.
            s_FixedTime = Math.Max(s_FixedTime, now - 0.25);
            RunStarts();
            while (s_FixedTime + Time.fixedDeltaTime <= now)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.time = (float)s_FixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Call("FixedUpdate");
                PhysicsWorld.Step(Time.fixedDeltaTime);
                RunStarts();
            }
            Time.time = (float)now;
            Time.deltaTime = (float)(now - s_LastFrame);
            s_LastFrame = now;
            RunStarts();
            Call("Update");
            RunCoroutines();
            Call("LateUpdate");
            foreach (var obj in s_PendingDestroy.ToArray())
                DestroyNow(obj, true);
            s_PendingDestroy.Clear();
        }

        /// <summary>
        /// Runs frames, resting between fixed steps, until the condition holds (true) or the timeout
        /// has passed (false).
        /// </summary>
        public static bool Run(Func<bool> until, TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                Step();
                if (until())
                    return true;
                if (timeout != Timeout.InfiniteTimeSpan && watch.Elapsed > timeout)
                    return false;
                double wait = s_FixedTime + Time.fixedDeltaTime - s_Clock.Elapsed.TotalSeconds;
                Thread.Sleep(Math.Clamp((int)(wait * 1000), 1, 10));
            }
        }

        /// <summary>
        /// Destroys every object of every scene (no callbacks), drops coroutines, queued loads and
        /// physics state, and restarts the clocks. Registered scenes and templates stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
                DestroyNow(go, false);
            s_Objects.Clear();
            s_PendingAwake.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Loading = 0;
            SceneManager.Reset();
            PhysicsWorld.Reset();
            s_Clock = Stopwatch.StartNew();
            s_FixedTime = s_LastFrame = 0;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
        }

        /// <summary>
        /// A template (prefab) for Instantiate: outside every scene, never woken, updated, simulated
        /// or found. Children parented under it join the template.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false);
        }

        internal static void AddToScene(GameObject root)
        {
            var hierarchy = Hierarchy(root).ToList();
            foreach (var go in hierarchy)
            {
                go.m_IsTemplate = false;
                s_Objects.Add(go);
            }
            if (root.transform.m_Parent == null)
                root.m_SceneHandle = SceneManager.TargetHandle;
            foreach (var go in hierarchy)
            {
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>())
                    Added(mb);
            }
        }

        internal static void MakeTemplate(GameObject root)
        {
            foreach (var go in Hierarchy(root))
            {
                go.m_IsTemplate = true;
                s_Objects.Remove(go);
            }
        }

        internal static void Added(Component component)
        {
            var mb = component as MonoBehaviour;
            if (mb == null || !mb.gameObject.activeInHierarchy)
                return;
            if (s_Loading > 0)
                s_PendingAwake.Add(mb);
            else
                Wake(mb);
        }

        internal static void BeginLoad() { s_Loading++; }

        /// <summary>
        /// As the engine loads a scene: every object is built with its values, then all wake.
        /// </summary>
        internal static void EndLoad()
        {
            if (--s_Loading > 0)
                return;
            var pending = s_PendingAwake.ToArray();
            s_PendingAwake.Clear();
            foreach (var mb in pending)
            {
                if (!mb.m_Awoken && mb.gameObject.activeInHierarchy)
                    Wake(mb);
            }
        }

        internal static void ActiveChanged(GameObject root, bool active)
        {
            // Taken first: an object that a callback here switches on has had its own call.
            foreach (var go in Hierarchy(root).Where(x => x.activeInHierarchy == active).ToArray())
            {
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (active && !mb.m_Awoken)
                        Added(mb);
                    else if (mb.enabled)
                        Send(mb, active ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var mb = behaviour as MonoBehaviour;
            if (mb != null && mb.m_Awoken)
                Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !s_PendingDestroy.Contains(obj))
                s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj, bool callbacks)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
                return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.m_Children.ToArray())
                    DestroyNow(child.gameObject, callbacks);
                foreach (var component in go.m_Components.ToArray())
                    DestroyNow(component, callbacks);
                go.transform.SetParent(null, false);
                go.transform.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            else if (obj is Transform)
                return;
            var mb = obj as MonoBehaviour;
            if (mb != null && callbacks && mb.m_Awoken)
            {
                if (mb.isActiveAndEnabled)
                    Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            var c = obj as Component;
            if (c != null)
                c.gameObject.m_Components.Remove(c);
            obj.m_Destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Advance(co);
            if (!co.m_Done)
                s_Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Coroutines.Where(x => x.m_Owner == owner && (routine == null || x.m_Stack.Contains(routine))))
                co.m_Done = true;
        }

        /// <summary>
        /// Calls a message method by name, private ones included; an exception is logged, as the
        /// engine does, and the loop goes on.
        /// </summary>
        internal static object Send(Component target, string message, object arg = null)
        {
            var method = FindMessage(target.GetType(), message);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool HasMessage(Type type, string message) { return FindMessage(type, message) != null; }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> methods;
            if (!s_Messages.TryGetValue(type, out methods))
                s_Messages[type] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo method;
            if (!methods.TryGetValue(message, out method))
            {
                for (var t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                methods[message] = method;
            }
            return method;
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.m_Children.ToArray())
            {
                foreach (var go in Hierarchy(child.gameObject))
                    yield return go;
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Send(mb, "Awake");
            if (mb.isActiveAndEnabled)
                Send(mb, "OnEnable");
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            return s_Objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_Components.OfType<MonoBehaviour>())
                .Where(mb => mb.enabled && mb.m_Awoken)
                .ToArray();
        }

        private static void RunStarts()
        {
            foreach (var mb in Running().Where(x => !x.m_Started))
            {
                if (mb.m_Destroyed || mb.m_Started)
                    continue;
                mb.m_Started = true;
                var routine = Send(mb, "Start") as IEnumerator;
                if (routine != null)
                    StartCoroutine(mb, routine);
            }
        }

        private static void Call(string message)
        {
            foreach (var mb in Running().Where(x => x.m_Started && HasMessage(x.GetType(), message)))
            {
                if (mb.isActiveAndEnabled)
                    Send(mb, message);
            }
        }

        private static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
                    co.m_Done = true;
                if (!co.m_Done && !co.KeepWaiting())
                    Advance(co);
            }
            s_Coroutines.RemoveAll(x => x.m_Done);
        }

        /// <summary>
        /// Runs the routine to its next wait. A yielded IEnumerator runs to its end before the
        /// routine that yielded it goes on.
        /// </summary>
        private static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    co.m_Done = co.m_Stack.Count == 0;
                    continue;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.Wait(top.Current);
                return;
            }
        }
    }
}
