using System.Windows;

/// <summary>
/// A service card of the printers page, told of a service selected or removed (by id), of the
/// index of a card being removed (OnCardRemoved) and of the id of a service just saved
/// (OnServiceSaved).
/// </summary>
public interface IServiceItem {
    void OnServiceSelected(string id);
    void OnServiceRemoved(string id);
    void OnCardRemoved(int removedIndex);
    void OnServiceSaved(string id);
}
