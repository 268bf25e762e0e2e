public sealed class SettingKeys
{
    public SettingKeys()
    {
    }

    public static string PrimaryKey = StringResources.Get(-108791466);
    public static string SecondaryKey = StringResources.Get(-108791463);
}
