/*
 * Plays the menu's select and cancel sounds, each from its own audio source.
 */
using UnityEngine;

/// <summary>
/// The menu's sounds.
/// </summary>
public class MenuFXManager : MonoBehaviour
{
    public AudioSource Select;
    public AudioSource Cancel;

    public void PlaySelect()
    {
        Select.Play();
    }

    public void PlayCancel()
    {
        Cancel.Play();
    }
}
