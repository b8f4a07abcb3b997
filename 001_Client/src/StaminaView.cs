using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skater's stamina bar.
/// </summary>
public class StaminaView : MonoBehaviour
{
    public Image Bar;

    public void SetStamina(float stamina)
    {
        Bar.fillAmount = stamina;
    }
}
