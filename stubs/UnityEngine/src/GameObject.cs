// Stand-in for the Unity engine: a GameObject holds a Transform and components; tag, layer and
// active state. Templates (prefabs) are GameObjects outside every scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal readonly Transform m_Transform = new Transform();
        [NonSerialized] internal int m_SceneHandle;
        [NonSerialized] internal bool m_IsTemplate;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            Attach(m_Transform);
            if (inScene)
                PlayerLoop.AddToScene(this);
            else
                m_IsTemplate = true;
        }

        public Transform transform { get { return m_Transform; } }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        /// <summary>
        /// Any int is kept here, unlike Unity, which logs an error and leaves the layer alone when
        /// the value is outside 0..31.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return !m_IsTemplate && !m_Destroyed && m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public Scene scene { get { return SceneManager.GetScene(m_Transform.root.gameObject.m_SceneHandle); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
                PlayerLoop.ActiveChanged(this, !was);
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// Adds the components a [RequireComponent] names first. Awake runs at once for an object in
        /// a scene, or when a scene being loaded is complete.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type) == null && !required.m_Type.IsAbstract)
                    AddComponent(required.m_Type);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            PlayerLoop.Added(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }

        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>
        /// Children are searched whether they are active or not, unlike Unity, whose default skips
        /// inactive objects. GetComponentInChildren inherits this difference.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(GetComponents<T>());
            foreach (var child in m_Transform.m_Children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }
}
