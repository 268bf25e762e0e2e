using IXRIVEX.Auxiliar.Controllers;

/// <summary>
/// Told the key of a tile removed from the gallery.
/// </summary>
public interface IMessageSink {
    void OnTileRemoved(string key);
}
