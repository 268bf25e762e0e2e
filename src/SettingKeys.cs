/// <summary>
/// Holds two setting key strings, read once from the string resources.
/// </summary>
public sealed class SettingKeys
{
    public SettingKeys()
    {
    }

    public static string PortraitKey = StringResources.Get(-108791466);
    public static string LandscapeKey = StringResources.Get(-108791463);
}
