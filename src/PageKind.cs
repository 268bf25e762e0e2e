/// <summary>
/// Pages of the settings window that NavigateToPage can show.
/// </summary>
public enum PageKind {
    Printers, Summary, Incidents, Updates, Settings, About, Register, LiveTest
}
