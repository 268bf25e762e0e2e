using System.Drawing;
using System.IO;

/// <summary>
/// One photo of a session: its file, copies, service, crop and fill mode. Load reads the image
/// afresh each time (callers dispose what GetLoadedImage gives them); Unload frees it.
/// </summary>
public sealed class LayoutItem
{
    private string name;
    private string path;
    private int copies;
    private PrintJob printJob;
    private FillMode fillMode;
    private double[] cropArea;
    private Image image;
    // The tile's System.Windows.Controls.Image, kept as object so that this class loads without WPF.
    private object tileImage;

    /// <summary>Set while the image is loaded.</summary>
    public bool isLoaded;

    public LayoutItem(string name, string path, int copies, PrintJob printJob)
    {
        this.name = name;
        this.path = path;
        this.copies = copies;
        this.printJob = printJob;
    }

    public string GetPath()
    {
        return path;
    }

    public void SetPath(string value)
    {
        path = value;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>Key of the item in the session's resources: its file name.</summary>
    public string GetKey()
    {
        return name;
    }

    public int GetCopies()
    {
        return copies;
    }

    public void SetCopies(int value)
    {
        copies = value;
    }

    public PrintJob GetPrintJob()
    {
        return printJob;
    }

    public void SetPrintJob(PrintJob value)
    {
        printJob = value;
    }

    public FillMode GetFillMode()
    {
        return fillMode;
    }

    public void SetFillMode(FillMode value)
    {
        fillMode = value;
    }

    /// <summary>
    /// Crop region: {x, y, width, height} in image pixels, and for a Fill crop also the canvas
    /// width and height.
    /// </summary>
    public double[] GetCropArea()
    {
        return cropArea;
    }

    public void SetCropArea(double[] value)
    {
        cropArea = value;
    }

    /// <summary>The mode of the item's service.</summary>
    public PrintMode GetMode()
    {
        return printJob.GetMode();
    }

    /// <summary>Reads the image from its file, replacing any image loaded before.</summary>
    public void Load()
    {
        Unload();
        // Read through a copy so that the file stays unlocked and can be deleted.
        using (FileStream stream = File.OpenRead(path))
        using (Image read = Image.FromStream(stream))
        {
            image = new Bitmap(read);
        }
        isLoaded = true;
    }

    public void Unload()
    {
        if (image != null)
        {
            image.Dispose();
            image = null;
        }
        isLoaded = false;
    }

    /// <summary>The loaded image.</summary>
    public Image GetLoadedImage()
    {
        return image;
    }

    /// <summary>The crop rectangle in image pixels; the whole loaded image when there is no crop.</summary>
    public Rectangle GetCropRectangle()
    {
        if (cropArea == null || cropArea.Length < 4)
        {
            return new Rectangle(0, 0, image.Width, image.Height);
        }
        return new Rectangle((int)cropArea[0], (int)cropArea[1], (int)cropArea[2], (int)cropArea[3]);
    }

    public bool GetIsHorizontal()
    {
        return image.Width > image.Height;
    }

    /// <summary>A copy for one printed copy: same file, service, fill mode and crop, one copy.</summary>
    public LayoutItem Clone()
    {
        LayoutItem clone = new LayoutItem(name, path, 1, printJob);
        clone.fillMode = fillMode;
        clone.cropArea = cropArea == null ? null : (double[])cropArea.Clone();
        return clone;
    }

    public void SetImage(System.Windows.Controls.Image value)
    {
        tileImage = value;
    }

    /// <summary>Frees the file: unloads the image and clears the tile that shows it.</summary>
    public void ReleaseImage()
    {
        Unload();
        if (tileImage != null)
        {
            ClearTileImage();
        }
    }

    private void ClearTileImage()
    {
        ((System.Windows.Controls.Image)tileImage).Source = null;
        tileImage = null;
    }

    public override string ToString()
    {
        return path;
    }
}
