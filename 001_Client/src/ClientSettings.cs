using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's settings, slider values 0..1, kept in settings.json in Application.persistentDataPath.
/// </summary>
public static class ClientSettings
{
    public static float MasterVolume = 1;
    public static float MusicVolume = 1;
    public static float SfxVolume = 1;
    public static float ScreenShake = 1;
    /// <summary>
    /// Scales pad vibration.
    /// </summary>
    public static float Rumble = 1;

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "settings.json"); } }

    private static FieldInfo[] Settings { get { return typeof(ClientSettings).GetFields(BindingFlags.Public | BindingFlags.Static); } }

    /// <summary>
    /// A missing or unreadable file, or a setting missing from it, leaves the values as they are.
    /// </summary>
    public static void LoadSettings()
    {
        try
        {
            if (!File.Exists(FilePath))
                return;
            var saved = JsonConvert.DeserializeObject<Dictionary<string, float>>(File.ReadAllText(FilePath));
            float value;
            foreach (var setting in Settings)
            {
                if (saved.TryGetValue(setting.Name, out value))
                    setting.SetValue(null, value);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Could not load the settings: " + e.Message);
        }
    }

    public static void SaveSettings()
    {
        var values = new Dictionary<string, float>();
        foreach (var setting in Settings)
            values[setting.Name] = (float)setting.GetValue(null);
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
    }
}
