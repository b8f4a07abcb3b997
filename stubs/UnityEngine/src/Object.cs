// Stand-in for the Unity engine: the base of every engine object, with Instantiate (a copy of a
// template's hierarchy), Destroy and the object queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextId = 1;
        [NonSerialized] private readonly int m_InstanceId = s_NextId++;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] private string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_InstanceId; }

        /// <summary>
        /// This uses the type's short name, giving "Cube (GameObject)", where Unity writes the full
        /// name, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>
        /// Equals is reference equality only here, unlike Unity, whose Equals follows the same null
        /// rule as ==. So a destroyed object's Equals(null) is false in this stub but true in
        /// Unity.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        /// <summary>
        /// Destroyed at the end of the frame; a GameObject takes its children and components along.
        /// </summary>
        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            PlayerLoop.DestroyNow(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // The whole root of the target's hierarchy is moved here, unlike Unity, which warns
            // and does nothing when the target is not on a root GameObject.
            go.transform.root.gameObject.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        /// <summary>
        /// The first live object of the type in a loaded scene; templates (prefabs) never count.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var go in PlayerLoop.Objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T)
                    found.Add(go as T);
                found.AddRange(go.m_Components.OfType<T>());
            }
            return found.ToArray();
        }

        private static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (placed)
            {
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            PlayerLoop.AddToScene(copy);
            return (T)map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.m_Tag = source.m_Tag;
            copy.m_Layer = source.m_Layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.m_Components)
            {
                if (component is Transform)
                    continue;
                var c = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(c);
                map[component] = c;
            }
            foreach (var child in source.transform.m_Children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Copies what the engine would serialize: the engine's own state, and a script's public
        /// and [SerializeField] fields. References into the copied hierarchy point at the copies,
        /// persistent event listeners too.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || !(engine || (field.IsPublic && !field.IsInitOnly) || field.IsDefined(typeof(SerializeField))))
                        continue;
                    var t = field.FieldType;
                    // A [Serializable] class instance is copied by reference, so the original and
                    // the clone share it. Unity's Instantiate gives the clone its own copy
                    // instead.
                    if (engine || t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(IList).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false))
                        field.SetValue(to, Remap(field.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped))
                return mapped;
            if (value is Events.UnityEventBase)
                return ((Events.UnityEventBase)value).Copy(x => Remap(x, map));
            var list = value as IList;
            if (list == null)
                return value;
            var copy = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (value is Array)
                    copy[i] = Remap(list[i], map);
                else
                    copy.Add(Remap(list[i], map));
            }
            return copy;
        }
    }
}
