using HockeyModules.DataModel;
using UnityEngine;

/// <summary>
/// The persistent game sounds, at the SFX volume times the master volume (ClientSettings).
/// </summary>
public class SoundFXManager : MonoBehaviour
{
    public static SoundFXManager instance;

    /// <summary>
    /// One a sound event, in ESoundEvent's order; the Skate one is the skating loop.
    /// </summary>
    public AudioSource[] Sounds;

    private static float Volume { get { return ClientSettings.SfxVolume * ClientSettings.MasterVolume; } }

    void Awake()
    {
        instance = this;
    }

    public void PlaySounds(ESoundEvent[] soundEvents)
    {
        foreach (var soundEvent in soundEvents)
        {
            if (soundEvent == ESoundEvent.Skate)
                ToggleSkatingSfx(true);
            else
                Play(Sounds[(int)soundEvent]);
        }
    }

    public void ToggleSkatingSfx(bool on)
    {
        var skating = Sounds[(int)ESoundEvent.Skate];
        if (!on)
            skating.Stop();
        else if (!skating.isPlaying)
            Play(skating);
    }

    public float GetSfxVolume()
    {
        return ClientSettings.SfxVolume;
    }

    public void SetSfxVolume(float volume)
    {
        ClientSettings.SfxVolume = volume;
        ApplyMaster();
    }

    /// <summary>
    /// Sets every sound, the one playing too, to the volumes now set.
    /// </summary>
    public void ApplyMaster()
    {
        foreach (var sound in Sounds)
            sound.volume = Volume;
    }

    private void Play(AudioSource sound)
    {
        sound.volume = Volume;
        sound.Play();
    }
}
