using System.Windows;

/// <summary>
/// Log takes text or an integer code; Warn, Error take text.
/// </summary>
public interface ILogSink {
    void Log(string message);
    void Warn(string message);
    void Log(int code);
    void Error(string message);
}
