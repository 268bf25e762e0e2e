/// <summary>
/// Two distinct values: Plantilla and Registrada equal Carpeta, and Autoalimentador equals
/// Impresora.
/// </summary>
public enum DeviceKind {
    Impresora, Carpeta,
    Plantilla = Carpeta, Registrada = Carpeta, Autoalimentador = Impresora
}
