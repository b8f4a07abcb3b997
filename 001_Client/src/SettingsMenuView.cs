/*
 * Binds the settings menu widgets to stored settings. OnEnable fills the resolution dropdown with
 * display modes wider than 1000 pixels and selects the current mode. It then copies stored values
 * into the sliders and toggle while inEnable is set. Each change handler writes one value straight
 * through. OnSelectResolution ignores changes made during OnEnable and does nothing when the
 * chosen mode is already current. All values are saved when the menu transitions out.
 */
using System.Linq;
using HockeyModules.ClientApi;
using HockeyModules.DataModel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings menu receives setting UI updates from the user.  Directly manipulates ClientSettings.
/// </summary>
public class SettingsMenuView : Client.Frontend.MenuScreen
{
	public Slider MasterVolume;

	public Slider SfxVolume;

	public Slider MusicVolume;

    public Slider ScreenShake;

    public Slider Rumble;

    public Dropdown Resolution;

    public Toggle Fullscreen;

    /// <summary>
    /// Set only for the length of OnEnable. Assigning Dropdown.value there raises its change event,
    /// and only OnSelectResolution checks this flag.
    /// </summary>
    private bool inEnable;
    void OnEnable()
    {
        inEnable = true;
        Resolution.options = Screen.resolutions.Where(x => x.width > 1000).Select(x => new Dropdown.OptionData(GetResolutionString(x))).ToList();
        // FindIndex gives -1 when the current mode was filtered out, for example 800x600, or when
        // no listed string matches it.
        Resolution.value = Resolution.options.FindIndex(x => x.text == GetResolutionString(Screen.currentResolution));
        Fullscreen.isOn = Screen.fullScreen;

        MasterVolume.value = ClientSettings.MasterVolume;
        // SFX volume is read from SoundFXManager rather than ClientSettings, matching
        // OnChangeSFXVolume, which writes through the manager.
        SfxVolume.value = SoundFXManager.instance.GetSfxVolume();
        MusicVolume.value = ClientSettings.MusicVolume;
        ScreenShake.value = ClientSettings.ScreenShake;
        Rumble.value = ClientSettings.Rumble;
        inEnable = false;
    }

    public void OnChangeMasterVolume(float newVal) {
		ClientSettings.MasterVolume = newVal;
		// The value is stored first so ApplyMaster reads the new volume.
		SoundFXManager.instance.ApplyMaster();
    }

    public void OnChangeSFXVolume(float newVal) {
        SoundFXManager.instance.SetSfxVolume(newVal);
    }

    public void OnChangeMusicVolume(float newVal) {
        ClientSettings.MusicVolume = newVal;
    }

    public void OnChangeScreenShake(float newVal) {
        ClientSettings.ScreenShake = newVal;
    }

    public void OnChangeRumble(float newVal) {
        ClientSettings.Rumble = newVal;
    }

    public void OnSetFullscreen(bool on) {
        Screen.fullScreen = on;
    }

    public void OnSelectResolution(int option) {
        if (inEnable) return; // Skip when changing from scripts

        string resolution = Resolution.options[option].text;
        // Matches by display text, such as "1280x720 60hz". The options were built from this same
        // list, but First throws if no mode matches.
        Resolution res = Screen.resolutions.First(x => GetResolutionString(x) == resolution);
        Resolution currRes = Screen.currentResolution;
        // Comparing all three fields avoids re-applying the mode that is already set.
        if (res.width == currRes.width && res.height == currRes.height && res.refreshRate == currRes.refreshRate) {
            return;
        }

        // Keeps the fullscreen state shown by the toggle.
        Screen.SetResolution(res.width, res.height, Fullscreen.isOn);
    }

    private string GetResolutionString(Resolution res) {
        return res.width + "x" + res.height + " " + res.refreshRate + "hz";
    }

	public override void OnTransitionOut () {
		// Saved before the base transition runs.
		ClientSettings.SaveSettings ();
		base.OnTransitionOut();
	}
}
