/*
 * Checks the photo editor's pixel work. This covers ImageAdjuster's colour settings (brightness,
 * sepia, greyscale and the all-zero identity) and its blur or sharpen step. It also covers
 * ImageExporter.CropAndSave's cropping, turning, white framing and its null result on failure.
 * Each test writes solid or two-tone PNGs through TestFiles and reads single pixels back,
 * comparing them with TestFiles.Near at a tolerance chosen per check.
 */
using System.Drawing;
using Xunit;

public class PhotoEditorTests
{
    private static Color Adjusted(string path, float brightness, bool sepia, bool grayscale)
    {
        ImageAdjuster adjuster = new ImageAdjuster();
        // Only brightness (the fourth argument) and the two flags vary, and the other adjustments
        // stay zero. Pixel (5, 5) is the middle of the 10 x 10 test images.
        adjuster.SetAdjustments(0, 0, 0, brightness, 0, 0, sepia, grayscale);
        using Bitmap result = adjuster.ApplyAdjustments(path);
        return result.GetPixel(5, 5);
    }

    [Fact]
    public void SepiaAndGreyscaleTurnRedIntoTheirTones()
    {
        using TestFiles files = new TestFiles();
        string red = files.Image("red.png", 10, 10, Color.Red);

        Assert.True(TestFiles.Near(Adjusted(red, 0, true, false), Color.FromArgb(100, 89, 69), 3));
        Assert.True(TestFiles.Near(Adjusted(red, 0, false, true), Color.FromArgb(84, 84, 84), 3));
    }

    [Fact]
    public void BrightnessRaisesAndLowersAMidGrey()
    {
        using TestFiles files = new TestFiles();
        string grey = files.Image("grey.png", 10, 10, Color.FromArgb(128, 128, 128));

        // Grey 128 must pass 160 at +20 and drop below 80 at −30. Each brightness unit must
        // therefore move a channel by more than 1.6 levels.
        Assert.True(Adjusted(grey, 20, false, false).R > 160);
        Assert.True(Adjusted(grey, -30, false, false).R < 80);
    }

    [Fact]
    public void AllZeroAdjustmentsAreTheIdentity()
    {
        using TestFiles files = new TestFiles();
        string path = files.Image("c.png", 10, 10, Color.FromArgb(30, 120, 200));
        ImageAdjuster adjuster = new ImageAdjuster();
        adjuster.SetAdjustments(0, 0, 0, 0, 0, 0, false, false);

        // IsIdentity recognises the all-zero settings, and applying them must still return the
        // colour within 2 levels.
        Assert.True(adjuster.IsIdentity());
        using Bitmap result = adjuster.ApplyAdjustments(path);
        Assert.True(TestFiles.Near(result.GetPixel(5, 5), Color.FromArgb(30, 120, 200), 2));
    }

    /// <summary>
    /// The edge image is 40 wide, so its two halves meet at x = 20. Pixels 18 and 21 sit either
    /// side of the edge, and the original step between them is 190 − 60 = 130.
    /// </summary>
    private static int EdgeStep(Bitmap bitmap) => bitmap.GetPixel(21, 10).R - bitmap.GetPixel(18, 10).R;

    [Fact]
    public void SharpenRaisesAndBlurSmoothsAnEdge()
    {
        using TestFiles files = new TestFiles();
        string edge = files.Image("edge.png", 40, 20, Color.FromArgb(60, 60, 60), Color.FromArgb(190, 190, 190));
        ImageAdjuster adjuster = new ImageAdjuster();
        using Bitmap original = new Bitmap(edge);
        int step = EdgeStep(original);

        using Bitmap sharpened = adjuster.ApplyBlurOrSharpen(new Bitmap(edge), 60);
        using Bitmap blurred = adjuster.ApplyBlurOrSharpen(new Bitmap(edge), -60);
        Bitmap same = new Bitmap(edge);

        // Sharpening overshoots on both sides: the bright side climbs past its 190 and the dark
        // side falls under its 60.
        Assert.True(sharpened.GetPixel(21, 10).R > 190 && sharpened.GetPixel(18, 10).R < 60);
        Assert.True(EdgeStep(blurred) < step);
        // An amount of 0 must return the very bitmap passed in, not a copy.
        Assert.Same(same, adjuster.ApplyBlurOrSharpen(same, 0));
    }

    [Fact]
    public void CropAndSaveWritesTheCropOrTheWholeImageWithAWhiteMargin()
    {
        using TestFiles files = new TestFiles();
        string cropped = files.Folder + "crop.png";
        string framed = files.Folder + "framed.png";

        // The region is read as x, y, width, height: even with the 90-degree turn, the saved file
        // is the region's 60 x 40.
        ImageExporter.CropAndSave(cropped, new Bitmap(files.Image("a.png", 200, 100, Color.Red)), new double[] { 10, 20, 60, 40 }, new System.Windows.Point(0, 0), 1, 90, false, 96, null);
        // With no region, the whole 200 x 100 image is saved. The point (10, 10) leaves a white
        // border, so (3, 3) is white while the centre stays blue.
        ImageExporter.CropAndSave(framed, new Bitmap(files.Image("b.png", 200, 100, Color.Blue)), null, new System.Windows.Point(10, 10), 1, 0, false, 96, null);

        using Bitmap crop = new Bitmap(cropped);
        Assert.Equal(new Size(60, 40), crop.Size);
        using Bitmap frame = new Bitmap(framed);
        Assert.Equal(new Size(200, 100), frame.Size);
        Assert.True(TestFiles.Near(frame.GetPixel(3, 3), Color.White, 2));
        Assert.True(TestFiles.Near(frame.GetPixel(100, 50), Color.Blue, 2));
    }

    [Fact]
    public void ACropTurnedByThirtyDegreesTurnsAboutTheImageCentre()
    {
        using TestFiles files = new TestFiles();
        string turned = files.Folder + "turned.png";

        // A 100-pixel square turned 30 degrees spans 100 × (cos 30° + sin 30°) ≈ 136.6 pixels,
        // which is why the canvas is 136. The top corner, for example, lands near (50, 0), and
        // each sampled point sits 5 pixels inside a side.
        ImageExporter.CropAndSave(turned, new Bitmap(files.Image("a.png", 100, 100, Color.Red)), new double[] { 0, 0, 136, 136 }, new System.Windows.Point(0, 0), 1, 30, false, 96, null);

        // The turned square's corners touch the four sides of its 136 x 136 canvas.
        using Bitmap result = new Bitmap(turned);
        foreach (Point corner in new[] { new Point(50, 5), new Point(131, 50), new Point(86, 131), new Point(5, 86) })
            Assert.True(TestFiles.Near(result.GetPixel(corner.X, corner.Y), Color.Red));
    }

    [Fact]
    public void AFailedCropReturnsNoPath()
    {
        using TestFiles files = new TestFiles();

        // The target's folder does not exist, so the save fails, and CropAndSave must then give
        // null instead of a path.
        Assert.Null(ImageExporter.CropAndSave(files.Folder + "missing/crop.png", new Bitmap(files.Image("a.png", 20, 10, Color.Red)), null, new System.Windows.Point(0, 0), 1, 0, false, 96, null));
    }
}
