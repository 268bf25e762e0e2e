/*
 * Gives each test its own temporary folder, named with a fresh GUID and ending in a separator so
 * callers can append file names directly. Dispose deletes the folder afterwards. Image writes
 * solid or two-halved PNGs for tests to load, and Near compares colours channel by channel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>A fresh temporary folder per test, and images written into it.</summary>
internal sealed class TestFiles : IDisposable
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "ixrivex-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

    public TestFiles()
    {
        Directory.CreateDirectory(Folder);
    }

    /// <summary>Writes a PNG whose left half is <paramref name="left"/> and right half <paramref name="right"/>.</summary>
    public string Image(string name, int width, int height, Color left, Color right)
    {
        string path = Folder + name;
        using (Bitmap bitmap = new Bitmap(width, height))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.FillRectangle(new SolidBrush(left), 0, 0, width / 2, height);
            // The right half takes width − width / 2, so odd widths are still covered: width 5
            // splits into 2 and 3.
            graphics.FillRectangle(new SolidBrush(right), width / 2, 0, width - width / 2, height);
            bitmap.Save(path, ImageFormat.Png);
        }
        return path;
    }

    public string Image(string name, int width, int height, Color color) => Image(name, width, height, color, color);

    public static bool Near(Color actual, Color expected, int tolerance = 40)
    {
        // Alpha is not compared, and the default tolerance of 40 allows for the loose checks after
        // drawing and scaling.
        return Math.Abs(actual.R - expected.R) <= tolerance && Math.Abs(actual.G - expected.G) <= tolerance && Math.Abs(actual.B - expected.B) <= tolerance;
    }

    public void Dispose()
    {
        // An IOException during deletion leaves the folder behind instead of failing the test;
        // other exceptions still propagate.
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
