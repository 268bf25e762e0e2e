/// <summary>
/// Contract for a source that reports whether it is valid, hands out its data as an object, and can
/// be reset.
/// </summary>
internal interface IDisposableSource {
    bool IsValid();

    object GetData();

    void Reset();
}
