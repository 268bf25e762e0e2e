/// <summary>
/// GetFullServiceBy matches only Instantanea; Ambos services are never returned there.
/// </summary>
public enum PrintMode {
    Instantanea, Lote, Ambos
}
