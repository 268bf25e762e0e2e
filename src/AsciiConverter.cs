using System.Text;

public sealed class AsciiConverter
{
    public static string AsciiByteDigits(string sourceTexto)
    {
        //Convertir cada uno de los caracteres en su código ASCII
        var arraybytes = Encoding.ASCII.GetBytes(sourceTexto);

        var test = string.Empty;
        foreach(var item in arraybytes)
        {
            test += item.ToString();
        }
        return test;
    }

    public static string AsciiCharsFromBytes(string sourceTexto)
    {
        var arraybytes = Encoding.ASCII.GetBytes(sourceTexto);
        var text = string.Empty;

        for (var a = 0; a < arraybytes.Length; a += 2)
        {
            var item = arraybytes[a].ToString();
            var item2 = a + 1 < arraybytes.Length ? arraybytes[a + 1].ToString() : string.Empty;

            var array = Encoding.ASCII.GetChars(arraybytes, a, a + 1 < arraybytes.Length ? 2 : 1);

            text += new string(array);
        }
        return text;
    }
}
