using System.Collections;
using UnityEngine;

/// <summary>
/// The persistent menu music, at the music volume times the master volume (ClientSettings).
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance { get; private set; }

    public AudioSource Music;

    private bool m_FadingOut;

    private static float Volume { get { return ClientSettings.MusicVolume * ClientSettings.MasterVolume; } }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Goes on if it is playing, else starts; a fade-out stops.
    /// </summary>
    public void Play()
    {
        StopAllCoroutines();
        m_FadingOut = false;
        if (!Music.isPlaying)
            Music.Play();
    }

    public void FadeOut(float seconds)
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutCo(seconds));
    }

    void Update()
    {
        // Follows the settings as they change.
        if (!m_FadingOut)
            Music.volume = Volume;
    }

    private IEnumerator FadeOutCo(float seconds)
    {
        m_FadingOut = true;
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            Music.volume = Volume * (1 - t / seconds);
            yield return null;
        }
        Music.Stop();
    }
}
