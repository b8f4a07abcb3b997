/*
 * Holds scene-wide view settings, mainly player colours, reached through a static instance that
 * Init sets. Until Init runs, Instance logs an error and returns null. The file also declares
 * enums for colour channels and palette swap indices.
 */
using UnityEngine;

public class ViewSettings : MonoBehaviour {
    private static ViewSettings s_Instance;
    public static ViewSettings Instance {
        get {
            if (s_Instance == null) {
                Debug.LogError("View settings not initialized");
                return null;
            }
            return s_Instance;
        }
    }

    public void Init() {
        // The last component to call Init becomes the instance.
        s_Instance = this;
    }

    /// <summary>
    /// Indexed by colour id; any id outside the array, including negative ones, gets white.
    /// </summary>
    public Color[] PlayerColors = {Color.gray, Color.red, Color.blue, Color.green, Color.yellow};
    public Color Grey;
    public Color GetPlayerColor(int colorId) {
        if(colorId > -1 && PlayerColors.Length > colorId) {
            return PlayerColors[colorId];
        } else {
            return Color.white;
        }
    }
}

public enum ColorValues {
    R, G, B, A, Hue, Saturation, Value
}

public enum SwapIndex {
    /// <summary>
    /// Jersey and Primary share one value, so they compare equal and either name may be returned
    /// when the value is converted to text.
    /// </summary>
    Jersey = 109,
    Primary = 109,
    Secondary = 56,
    Tertiary = 47,
    Hair = 181
}
