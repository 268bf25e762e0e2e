/// <summary>
/// Stand-in for the program's hidden string table, which the first commit does not hold and which
/// is not restored. Get(id) returns a neutral key made from the id ('k' followed by the id's
/// digits): a valid XML name, file name and resource key, never the real text. GetString and la
/// are the same member under the other names the code calls.
/// </summary>
public static class StringResources
{
    public static string Get(int id)
    {
        return "k" + System.Math.Abs((long)id).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public static string GetString(int id) => Get(id);

    public static string la(int id) => Get(id);
}
