/// <summary>
/// Immutable holder of a slot's name, integer kind, start, end and expiry times and a code, all set
/// once in the constructor. From outside, only the code and whether the kind equals 1 can be read;
/// the name, the times and their getters are private.
/// </summary>
internal sealed class TimeSlot
{
    private readonly string name;
    private readonly int kind;
    private readonly System.DateTime start;
    private readonly System.DateTime end;
    private readonly System.DateTime expiry;
    private readonly string code;

    public TimeSlot(string slotName, int slotKind, System.DateTime slotStart, System.DateTime slotEnd, System.DateTime slotExpiry, string slotCode)
    {
        name = slotName;
        kind = slotKind;
        start = slotStart;
        end = slotEnd;
        expiry = slotExpiry;
        code = slotCode;
    }

    private string GetName() { return name; }
    private int GetKind() { return kind; }
    private System.DateTime GetStart() { return start; }
    private System.DateTime GetEnd() { return end; }
    private System.DateTime GetExpiry() { return expiry; }
    private string GetCodeValue() { return code; }
    public bool IsKindOne() { return GetKind() == 1; }
    public string GetCode() { return GetCodeValue(); }
}
