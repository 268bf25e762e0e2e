/// <summary>
/// Mutable static integer defaults shared program-wide: start level, retry minimum, column counts.
/// </summary>
public sealed class NumericDefaults
{
    public static int StartLevel = 1;
    public static int ServiceColumns = 4;
    public static int MinRetries = 3;
    public static int ThumbnailColumns = 4;
    public static int GalleryTileColumns = 6;
    public static int BatchTileColumns = 3;
}
