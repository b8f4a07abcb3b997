// Stand-in for the Unity engine's UI: UnityEngine.Events (UnityEvent), UnityEngine.EventSystems
// (the EventSystem and its selection) and UnityEngine.UI (Text, Image, Slider, Toggle, Dropdown,
// InputField, Button). Nothing is drawn or clicked: each control holds its values, and setting a
// value raises the control's onValueChanged as in the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Persistent listeners stand for the calls a scene or prefab stores (with the argument it
    /// stores, if any): Instantiate gives the copy's event them, pointed at the copied objects.
    /// Those added with AddListener stay behind.
    /// </summary>
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Persistent = new List<Delegate>();
        // The stored argument of the persistent calls given one, by their place in m_Persistent.
        private readonly Dictionary<int, object> m_Arguments = new Dictionary<int, object>();
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void Add(Delegate call, bool persistent) { (persistent ? m_Persistent : m_Listeners).Add(call); }

        protected void Add<T>(UnityAction<T> call, T argument)
        {
            m_Arguments[m_Persistent.Count] = argument;
            m_Persistent.Add(call);
        }

        protected void Remove(Delegate call) { m_Listeners.Remove(call); }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        protected Delegate[] Calls { get { return m_Persistent.Select((x, i) => m_Arguments.ContainsKey(i) ? Bind(x, m_Arguments[i]) : x).Concat(m_Listeners).ToArray(); } }

        private static UnityAction Bind(Delegate call, object argument)
        {
            return () => call.Method.Invoke(call.Target, BindingFlags.DoNotWrapExceptions, null, new[] { argument }, null);
        }

        internal UnityEventBase Copy(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in m_Persistent)
                copy.m_Persistent.Add(Delegate.CreateDelegate(call.GetType(), remap(call.Target), call.Method));
            foreach (var argument in m_Arguments)
                copy.m_Arguments.Add(argument.Key, argument.Value);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call, false); }

        /// <summary>
        /// For the host: a call the scene or prefab stores.
        /// </summary>
        public void AddPersistentListener(UnityAction call) { Add(call, true); }

        /// <summary>
        /// For the host: a call the scene or prefab stores with its argument.
        /// </summary>
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) { Add(call, argument); }

        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Calls)
                call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call, false); }

        /// <summary>
        /// For the host: a call the scene or prefab stores, given the event's value.
        /// </summary>
        public void AddPersistentListener(UnityAction<T0> call) { Add(call, true); }

        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls)
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour { }

    /// <summary>
    /// The last one enabled is current. It keeps the selected object, which the UI input would move.
    /// </summary>
    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        protected virtual void OnEnable() { current = this; }

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }
    }

    public abstract partial class BaseInputModule : UIBehaviour { }
}

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public partial class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public partial class Image : Graphic
    {
        /// <summary>
        /// The filled part of a filled image, 0..1.
        /// </summary>
        public float fillAmount { get; set; } = 1;
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public partial class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        private SliderEvent m_OnValueChanged;
        private float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;

        public SliderEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); } }

        /// <summary>
        /// Kept within minValue..maxValue.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                value = Math.Clamp(value, minValue, maxValue);
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public partial class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private ToggleEvent m_OnValueChanged;
        private bool m_IsOn;

        public ToggleEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public partial class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        private DropdownEvent m_OnValueChanged;
        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); } }

        /// <summary>
        /// The chosen option's index, kept within the options.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public partial class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        private OnChangeEvent m_OnValueChanged;
        private string m_Text = "";

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Nothing clicks here: a caller invokes onClick.
    /// </summary>
    public partial class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick;

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } }
    }
}
