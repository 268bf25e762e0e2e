using IXRIVEX.Auxiliar.Controllers;

/// <summary>
/// Single-method sink taking one text message, returning nothing.
/// </summary>
public interface IMessageSink {
    void Write(string message);
}
