using System;
using System.Linq;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneObjects;

namespace Host
{
    /// <summary>
    /// The boot scene, the client's first: one root, which Startup keeps across scenes, with Startup,
    /// the loading screen (overlay and controller message), the popup dialog (inactive), the music,
    /// one sound a sound event, and Steam.
    /// </summary>
    public static class BootScene
    {
        public static void Build()
        {
            var root = new GameObject("Boot");
            root.AddComponent<Startup>();
            var loading = root.AddComponent<LoadingScreen>();
            loading.Overlay = Child(root.transform, "LoadingOverlay");
            loading.ControllerMsg = Child(loading.Overlay.transform, "ControllerMessage");

            var dialog = Add<ModalDialog>(root.transform, "Dialog", false);
            dialog.Title = Add<Text>(dialog, "Title");
            dialog.Message = Add<Text>(dialog, "Message");
            dialog.ButtonLabels = new[] { Add<Text>(dialog, "Button1"), Add<Text>(dialog, "Button2") };
            dialog.ButtonLabels[0].gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => dialog.Press(0));
            dialog.ButtonLabels[1].gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => dialog.Press(1));
            root.AddComponent<PopupManager>().Dialog = dialog;

            root.AddComponent<MusicManager>().Music = root.AddComponent<AudioSource>();
            root.AddComponent<SoundFXManager>().Sounds = Enum.GetValues(typeof(ESoundEvent)).Cast<ESoundEvent>()
                .Select(x => Add<AudioSource>(root.transform, x.ToString())).ToArray();
            root.AddComponent<SteamManager>();
            root.AddComponent<SteamCallbacks>();
        }
    }
}
