// Stand-in for the Unity engine's UI: UnityEngine.Events (UnityEvent), UnityEngine.EventSystems
// (the EventSystem and its selection) and UnityEngine.UI (Text, Image, Slider, Toggle, Dropdown,
// InputField). Nothing is drawn or clicked: each control holds its values, and setting a value
// raises the control's onValueChanged as in the engine. Listeners are not copied by Instantiate.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in m_Listeners.ToArray())
                listener(arg0);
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

        [NonSerialized] private SliderEvent m_OnValueChanged;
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

        [NonSerialized] private ToggleEvent m_OnValueChanged;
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

        [NonSerialized] private DropdownEvent m_OnValueChanged;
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

        [NonSerialized] private OnChangeEvent m_OnValueChanged;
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
}
