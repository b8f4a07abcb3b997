using System.Linq;
using System.Reflection;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What a scene file holds, made in code: objects under a parent (under a template they join the
    /// template), controls with the calls a scene stores for them, and scripts' private fields.
    /// </summary>
    internal static class SceneObjects
    {
        public static GameObject Child(Component parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static T Add<T>(Component parent, string name, bool active = true) where T : Component
        {
            return Child(parent, name, active).AddComponent<T>();
        }

        /// <summary>
        /// The object that holds the UI selection, with the Rewired UI input module.
        /// </summary>
        public static void EventSystem()
        {
            var go = new GameObject("EventSystem");
            go.AddComponent<EventSystem>();
            go.AddComponent<RewiredStandaloneInputModule>();
        }

        public static Button Button(Component parent, string name, UnityAction onClick)
        {
            var button = Add<Button>(parent, name);
            button.onClick.AddPersistentListener(onClick);
            return button;
        }

        public static CycleOption Cycle(Component parent, string name, UnityAction<string> onValueChanged, params string[] options)
        {
            var cycle = Add<CycleOption>(parent, name);
            cycle.Options = options.ToList();
            cycle.CurrentOption = Add<Text>(cycle, "Value");
            cycle.ScrollDelay = 200;
            cycle.onValueChanged = new CycleOption.OnValueChangedEvent();
            cycle.onValueChanged.AddPersistentListener(onValueChanged);
            return cycle;
        }

        public static InputField Field(Component parent, string name, UnityAction<string> onValueChanged = null)
        {
            var field = Add<InputField>(parent, name);
            if (onValueChanged != null)
                field.onValueChanged.AddPersistentListener(onValueChanged);
            return field;
        }

        public static Slider Slider(Component parent, string name, UnityAction<float> onValueChanged)
        {
            var slider = Add<Slider>(parent, name);
            slider.onValueChanged.AddPersistentListener(onValueChanged);
            return slider;
        }

        /// <summary>
        /// Settings screen (volumes, screen shake, rumble, resolution, full screen, back), in the front
        /// end and in the game's menu.
        /// </summary>
        public static SettingsMenuView Settings(MenuScreenManager menu)
        {
            var view = Add<SettingsMenuView>(menu, "Settings", false);
            view.MasterVolume = Slider(view, "MasterVolume", view.OnChangeMasterVolume);
            view.SfxVolume = Slider(view, "SfxVolume", view.OnChangeSFXVolume);
            view.MusicVolume = Slider(view, "MusicVolume", view.OnChangeMusicVolume);
            view.ScreenShake = Slider(view, "ScreenShake", view.OnChangeScreenShake);
            view.Rumble = Slider(view, "Rumble", view.OnChangeRumble);
            view.Resolution = Add<Dropdown>(view, "Resolution");
            view.Resolution.onValueChanged.AddPersistentListener(view.OnSelectResolution);
            view.Fullscreen = Add<Toggle>(view, "Fullscreen");
            view.Fullscreen.onValueChanged.AddPersistentListener(view.OnSetFullscreen);
            view.FirstSelected = view.MasterVolume.gameObject;
            Button(view, "Back", menu.Back);
            return view;
        }

        /// <summary>
        /// A script's private serialized field, as a scene file would set it.
        /// </summary>
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
