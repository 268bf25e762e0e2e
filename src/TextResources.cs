/// <summary>
/// Two static label tables filled from StringResources when the class is first used. PrimaryLabels
/// holds ten entries and SecondaryLabels holds nine.
/// </summary>
public sealed class TextResources
{
    public static readonly string[] PrimaryLabels = new string[]
    {
        StringResources.Get(-108791584),
        StringResources.Get(-108791562),
        StringResources.Get(-108791556),
        StringResources.Get(-108791680),
        StringResources.Get(-108802066),
        StringResources.Get(-108791660),
        StringResources.Get(-108791656),
        StringResources.Get(-108791638),
        StringResources.Get(-108791620),
        StringResources.Get(-108791732)
    };

    /// <summary>
    /// One entry shorter than PrimaryLabels, so index 9 is valid there but out of range here.
    /// </summary>
    public static readonly string[] SecondaryLabels = new string[]
    {
        StringResources.Get(-108791706),
        StringResources.Get(-108791700),
        StringResources.Get(-108791694),
        StringResources.Get(-108791802),
        StringResources.Get(-108802086),
        StringResources.Get(-108791798),
        StringResources.Get(-108791778),
        StringResources.Get(-108791776),
        StringResources.Get(-108791758)
    };
}
