/// <summary>
/// Two fixed label lists read from StringResources. The two lists differ in length, ten against
/// nine, so an index valid in one is not always valid in the other.
/// </summary>
public sealed class TextResources
{
    public static readonly string[] PrimaryLabels = new string[]
    {
        StringResources.la(-108791584),
        StringResources.la(-108791562),
        StringResources.la(-108791556),
        StringResources.la(-108791680),
        StringResources.la(-108802066),
        StringResources.la(-108791660),
        StringResources.la(-108791656),
        StringResources.la(-108791638),
        StringResources.la(-108791620),
        StringResources.la(-108791732)
    };

    public static readonly string[] SecondaryLabels = new string[]
    {
        StringResources.la(-108791706),
        StringResources.la(-108791700),
        StringResources.la(-108791694),
        StringResources.la(-108791802),
        StringResources.la(-108802086),
        StringResources.la(-108791798),
        StringResources.la(-108791778),
        StringResources.la(-108791776),
        StringResources.la(-108791758)
    };
}
