using System;
using System.Text;

/// <summary>
/// Keyed, reversible encoding of setting values (Encode, Decode) and of the values sent in
/// service URLs (EncodeForUrl). The text's UTF-8 bytes are combined with the key's bytes and
/// written as Base64.
/// </summary>
public static class UrlEncoder
{
    public static string Encode(string text, string key)
    {
        return Convert.ToBase64String(Combine(Encoding.UTF8.GetBytes(text), key));
    }

    public static string Decode(string encoded, string key)
    {
        return Encoding.UTF8.GetString(Combine(Convert.FromBase64String(encoded), key));
    }

    /// <summary>The encoded value, escaped for a URL query.</summary>
    public static string EncodeForUrl(string text, string key)
    {
        return Uri.EscapeDataString(Encode(text, key));
    }

    private static byte[] Combine(byte[] data, string key)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        byte[] result = new byte[data.Length];
        for (int i = 0; i < data.Length; i++)
        {
            result[i] = keyBytes.Length == 0 ? data[i] : (byte)(data[i] ^ keyBytes[i % keyBytes.Length]);
        }
        return result;
    }
}
