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
            var item2 = arraybytes[a + 1].ToString();

            var array = Encoding.ASCII.GetChars(arraybytes);

            text += array.ToString();
        }
        return text;
    }
}
