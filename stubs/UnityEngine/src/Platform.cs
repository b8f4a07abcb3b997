// Stand-in for the Unity engine's platform members: SystemInfo (the graphics device is Null only when
// the program was started with -nographics), the screen (one display mode), the cursor, the keyboard
// (no key is read here: none is ever down) and Analytics (nothing is sent).
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType
        {
            // Any other run reports OpenGLCore, whatever the real device; Unity reports the device
            // actually in use.
            get { return Environment.GetCommandLineArgs().Contains("-nographics") ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.OpenGLCore; }
        }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static partial class Screen
    {
        private static Resolution s_Current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution[] resolutions { get { return new[] { s_Current }; } }

        public static Resolution currentResolution { get { return s_Current; } }

        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // This replaces currentResolution even when windowed; in a windowed Unity player,
            // currentResolution stays the desktop's mode.
            s_Current = new Resolution { width = width, height = height, refreshRate = s_Current.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13
    }

    public static partial class Input
    {
        public static bool GetKey(KeyCode key) { return false; }

        public static bool GetKeyDown(KeyCode key) { return false; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null = 4,
        OpenGLCore = 17
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        AnalyticsDisabled
    }

    public static partial class AnalyticsEvent
    {
        public static AnalyticsResult GameStart() { return AnalyticsResult.AnalyticsDisabled; }

        public static AnalyticsResult GameOver() { return AnalyticsResult.AnalyticsDisabled; }
    }
}
