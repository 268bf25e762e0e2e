using System.Windows;

/// <summary>
/// A service card of the printers page, told of a service selected or removed (by id), of the
/// index of a card being removed (OnProgress) and of the id of a service just saved (OnStatus).
/// </summary>
public interface IServiceItem {
    void OnServiceSelected(string id);
    void OnServiceRemoved(string id);
    void OnProgress(int value);
    void OnStatus(string message);
}
