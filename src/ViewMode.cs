/// <summary>
/// Members number from zero by position; reordering changes stored integers.
/// </summary>
public enum ViewMode {
    JobPicture, ServiceDisplayer
}
