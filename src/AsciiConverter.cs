/*
 * Converts text to ASCII bytes in two ways: it either joins each byte's decimal value into one
 * digit string, or decodes the bytes back in pairs into a string of the same characters.
 */
using System.Text;

public sealed class AsciiConverter
{
    public static string AsciiByteDigits(string sourceTexto)
    {
        //Convertir cada uno de los caracteres en su código ASCII
        var arraybytes = Encoding.ASCII.GetBytes(sourceTexto);

        var digits = string.Empty;
        foreach(var item in arraybytes)
        {
            // Values are joined with no separator, so "AB" gives "6566" and the byte boundaries
            // cannot be read back.
            digits += item.ToString();
        }
        return digits;
    }

    public static string AsciiCharsFromBytes(string sourceTexto)
    {
        var arraybytes = Encoding.ASCII.GetBytes(sourceTexto);
        var text = string.Empty;

        for (var i = 0; i < arraybytes.Length; i += 2)
        {
            var chars = Encoding.ASCII.GetChars(arraybytes, i, i + 1 < arraybytes.Length ? 2 : 1);

            text += new string(chars);
        }
        return text;
    }
}
