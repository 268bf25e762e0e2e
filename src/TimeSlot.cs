/// <summary>
/// Read-only record of a named time window; only the kind check and the code are exposed.
/// </summary>
internal sealed class TimeSlot
{
    private readonly string name;
    private readonly int kind;
    private readonly System.DateTime start;
    private readonly System.DateTime end;
    private readonly System.DateTime expiry;
    private readonly string code;

    public TimeSlot(string a, int c, System.DateTime d, System.DateTime e, System.DateTime f, string g)
    {
        name = a;
        kind = c;
        start = d;
        end = e;
        expiry = f;
        code = g;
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
