using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Picks one colour; the player's pick is reported by onValueChanged.
/// </summary>
public class ColorPicker : MonoBehaviour
{
    public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

    /// <summary>
    /// The colour shown; setting it reports nothing.
    /// </summary>
    public Color CurrentColor { get; set; }

    /// <summary>
    /// The picker's swatches call this when the player picks one.
    /// </summary>
    public void PickColor(Color color)
    {
        CurrentColor = color;
        onValueChanged.Invoke(color);
    }
}
