using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The marker on a selected skater, tinted in its player's colour.
/// </summary>
public class TargetIndicator : MonoBehaviour
{
    public Image IconImage;

    public bool isOn
    {
        get { return IconImage.enabled; }
        set { IconImage.enabled = value; }
    }
}
