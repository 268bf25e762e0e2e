/// <summary>
/// Stand-in for the program's hidden string table, which is not restored. Get(id) returns a
/// neutral key made from the id ('k' followed by the id's digits): a valid XML name, file name and
/// resource key, never the real text.
/// </summary>
public static class StringResources
{
    public static string Get(int id)
    {
        return "k" + System.Math.Abs((long)id).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
