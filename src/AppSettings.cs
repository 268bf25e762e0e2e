/*
 * Keeps one process-wide settings table, loaded from LayoutStore once when the class is first used
 * and persisted only by SaveSettings; missing or null entries read as an empty string.
 */
using System.Collections;

internal sealed class AppSettings
{
    public Hashtable Settings;

    private AppSettings()
    {
        Settings = LayoutStore.GetInstance().LoadSettings();
    }

    private static readonly AppSettings instance = new AppSettings();

    public static AppSettings GetInstance()
    {
        return instance;
    }

    public void SaveSettings()
    {
        LayoutStore.GetInstance().SaveSettings(Settings);
    }

    public string GetValue(string key)
    {
        if (Settings.ContainsKey(key))
        {
            if (Settings[key] != null)
                return Settings[key].ToString();
            return string.Empty;
        }
        return string.Empty;
    }

    public void SetValue(string key, string value)
    {
        if (!Settings.ContainsKey(key))
        {
            Settings.Add(key, value);
            return;
        }
        Settings[key] = value;
    }

    internal void WriteDefaults()
    {
        SetValue(StringResources.Get(-108799977), StringResources.Get(-108799968));
        SetValue(StringResources.Get(-108799960), StringResources.Get(-108799550));
        SaveSettings();
    }

    internal void UpdateHighestVersion(string version)
    {
        // Compares as strings, not numbers; a missing key reads as empty, so a first non-empty
        // version is stored, and later ones only if they sort after the stored one.
        if (GetValue(StringResources.Get(-108799530)).CompareTo(version) < 0)
            SetValue(StringResources.Get(-108799530), version);
    }
}
