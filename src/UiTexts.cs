/// <summary>
/// Holds two label texts translated once on first use; before LocalizationManager has a window both
/// stay empty.
/// </summary>
public sealed class UiTexts
{
    public UiTexts()
    {
    }

    public static string PrimaryLabel = LocalizationManager.GetInstance().Translate(StringResources.Get(-108805314));
    public static string SecondaryLabel = LocalizationManager.GetInstance().Translate(StringResources.Get(-108804917));
}
