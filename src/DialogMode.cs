/// <summary>
/// Whether a service is being added or edited. New and Modify are the same modes under the names
/// PrinterPanel and LocalBBDDConnection use.
/// </summary>
public enum DialogMode {
    Add, Edit, New = Add, Modify = Edit
}
