/*
 * Checks startup helpers. FileLogger must append a banner, log lines and errors to one file in
 * call order. UrlEncoder's keyed encoding must round-trip non-ASCII text, and AsciiConverter must
 * convert between characters and their codes.
 */
using System;
using System.IO;
using Xunit;

public class StartupTests
{
    [Fact]
    public void FileLoggerAppendsBannerLinesAndErrors()
    {
        using TestFiles files = new TestFiles();
        string log = files.Folder + "app.log";

        FileLogger.WriteBanner(log);
        // Passing an object writes its type name into the log; the last call shows that null is
        // accepted too.
        FileLogger.WriteLog(log, "first line", new StartupTests());
        FileLogger.WriteError(log, "it failed", new InvalidOperationException("broken"));
        FileLogger.WriteLog(log, "second line", null);

        string text = File.ReadAllText(log);
        Assert.Contains(StringResources.Get(-108804247), text);
        Assert.Contains(typeof(StartupTests).ToString(), text);
        Assert.Contains("first line", text);
        Assert.Contains("InvalidOperationException: broken", text);
        Assert.True(text.IndexOf("first line") < text.IndexOf("it failed") && text.IndexOf("it failed") < text.IndexOf("second line"));
    }

    [Fact]
    public void SettingsEncodingRoundTripsNonAsciiValues()
    {
        // LayoutStore encodes the licence settings with this key (SaveSettings/LoadSettings).
        string key = StringResources.Get(-108805296);
        string encoded = UrlEncoder.Encode("licencia@año.es ñ€", key);

        Assert.DoesNotContain("ñ", encoded);
        Assert.Equal("licencia@año.es ñ€", UrlEncoder.Decode(encoded, key));
        // Unescaping EncodeForUrl's output gives Encode's output, so EncodeForUrl is Encode
        // followed by URL escaping.
        Assert.Equal(encoded, Uri.UnescapeDataString(UrlEncoder.EncodeForUrl("licencia@año.es ñ€", key)));
    }

    [Fact]
    public void AsciiByteDigitsJoinsTheCodesOfEachCharacter()
    {
        // The codes are A = 65, B = 66 and z = 122, joined as "65" + "66" + "122".
        Assert.Equal("6566122", AsciiConverter.AsciiByteDigits("ABz"));
    }

    [Fact]
    public void AsciiCharsFromBytesGivesTheCharactersBack()
    {
        Assert.Equal("AB", AsciiConverter.AsciiCharsFromBytes("AB"));
        // An odd text keeps its last character.
        Assert.Equal("ABz", AsciiConverter.AsciiCharsFromBytes("ABz"));
    }
}
