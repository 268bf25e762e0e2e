/// <summary>
/// Whether a service is being added or edited.
/// </summary>
public enum DialogMode {
    Add, Edit
}
