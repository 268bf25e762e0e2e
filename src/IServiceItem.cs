using System.Windows;

/// <summary>
/// A service card of the printers page, told of a service selected or removed (by id), of
/// progress (an integer) and of a status text.
/// </summary>
public interface IServiceItem {
    void OnServiceSelected(string id);
    void OnServiceRemoved(string id);
    void OnProgress(int value);
    void OnStatus(string message);
}
