using IXRIVEX.Auxiliar.Controllers;

/// <summary>
/// Told, with its key, that another item was selected.
/// </summary>
public interface IMessageSink {
    void OnOtherSelected(string key);
}
