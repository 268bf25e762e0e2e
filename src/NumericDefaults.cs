public sealed class NumericDefaults
{
    public static int StartLevel = 1;
    public static int LevelStep = 4;
    public static int MinRetries = 3;
    public static int MaxRetries = 4;
    public static int TimeoutSeconds = 6;
    public static int BatchSize = 3;
}
