/*
 * Tests the instant-printing path: a dispatcher copies layout items into a per-order folder under
 * a folder-type print job, and the cropper computes fit and crop regions against 10x15 paper. They
 * also cover a photo page drawing an item into its cells and a session finding files across its
 * marker folders. Dispatch tests set the static AppHelper.CurrentOrder before calling Dispatch,
 * and the expected order folder is built from that order's id. Every image is a fresh PNG from
 * TestFiles, whose temporary folder is deleted when each test ends.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

public class InstantPrintingTests
{
    /// <summary>
    /// Builds an instant-mode, folder-device job writing to the given destination, with every size
    /// field set to 10x15.
    /// </summary>
    private static PrintJob FolderService(string destination)
    {
        return new PrintJob("svc", "10x15", PrintMode.Instantanea, DeviceKind.Carpeta, destination, "10x15", "10x15", new PrintSize("10x15"), new PrintSize("10x15"));
    }

    // The session constructor reaches the database (WPF), which cannot load under Mono; the
    // order only needs its id.
    private static PresentationSession Order(string id)
    {
        // GetUninitializedObject runs no constructor or field initializer, so apart from the id
        // set next every field keeps its default value.
        PresentationSession order = (PresentationSession)FormatterServices.GetUninitializedObject(typeof(PresentationSession));
        order.SessionId(id);
        return order;
    }

    [Fact]
    public void DispatchToAFolderCopiesEveryCopyIntoTheOrderFolderWithoutOverwriting()
    {
        using TestFiles files = new TestFiles();
        PrintJob service = FolderService(files.Folder + "out");
        // Item a asks for two copies and item b for one, so three files are dispatched. With the
        // a.png planted below, the order folder should then hold four.
        Hashtable items = new Hashtable
        {
            { "a.png", new LayoutItem("a.png", files.Image("a.png", 30, 20, Color.Red), 2, service) },
            { "b.png", new LayoutItem("b.png", files.Image("b.png", 20, 30, Color.Blue), 1, service) }
        };
        // The order folder is the job's destination with resource strings placed around the order
        // id. The folder is created and given an a.png beforehand to check that dispatch never
        // overwrites an existing file.
        string orderFolder = service.GetDestination() + StringResources.Get(-108802363) + "order1" + StringResources.Get(-108802345);
        Directory.CreateDirectory(orderFolder);
        File.WriteAllText(orderFolder + "a.png", "earlier");
        AppHelper.CurrentOrder = Order("order1");

        Assert.True(new PrintDispatcher().Dispatch(items, PrintMode.Instantanea));

        // The folder's trailing separator is a hidden string, so with the stand-in's keys the
        // order's files are the ones named with the folder path as their prefix.
        Assert.Equal(4, Directory.GetFiles(Path.GetDirectoryName(orderFolder), Path.GetFileName(orderFolder) + "?*").Length);
        // The planted file still holds its text, so a's copies must have been written under other
        // names.
        Assert.Equal("earlier", File.ReadAllText(orderFolder + "a.png"));
        Assert.True(File.Exists(orderFolder + "b.png"));
    }

    [Fact]
    public void DispatchReportsAnItemWhoseImageIsMissing()
    {
        using TestFiles files = new TestFiles();
        PrintJob service = FolderService(files.Folder + "out");
        // The image path names a file that was never written, and Dispatch must report this by
        // returning false.
        Hashtable items = new Hashtable { { "gone.png", new LayoutItem("gone.png", files.Folder + "gone.png", 1, service) } };
        AppHelper.CurrentOrder = Order("order2");

        Assert.False(new PrintDispatcher().Dispatch(items, PrintMode.Instantanea));
    }

    [Fact]
    public void FitRegionIsOfThePaperRatioAndCentredInTheImage()
    {
        using TestFiles files = new TestFiles();
        // The item carries no print job, so the region computations are checked against the 400 x
        // 300 image alone.
        LayoutItem item = new LayoutItem("a.png", files.Image("a.png", 400, 300, Color.Red), 1, null);

        // The region is x, y, width, height in image pixels. For a 400 x 300 image, a 400 x 266.7
        // region at (0, 16.7) would satisfy these checks: its ratio is 1.5, and the spare 33.3
        // pixels split evenly above and below.
        double[] region = ImageCropper.ComputeFitRegion(new PrintSize("10x15"), item);

        Assert.Equal(1.5, region[2] / region[3], 2);
        Assert.Equal(400 - region[2], 2 * region[0], 3);
        Assert.Equal(300 - region[3], 2 * region[1], 3);
    }

    [Fact]
    public void CropRegionIsACanvasOfThePaperRatioWithTheImageCentred()
    {
        using TestFiles files = new TestFiles();
        LayoutItem item = new LayoutItem("a.png", files.Image("a.png", 400, 300, Color.Red), 1, null);

        // Here indices 0–1 are the image's offset, 2–3 the image size and 4–5 the canvas size. A
        // 450 x 300 canvas with the 400 x 300 image placed at (25, 0) would pass every check.
        double[] region = ImageCropper.ComputeCropRegion(new PrintSize("10x15"), item);

        Assert.Equal(1.5, region[4] / region[5], 2);
        Assert.Equal(400.0 / 300.0, region[2] / region[3], 2);
        Assert.Equal(region[4] - region[2], 2 * region[0], 3);
        Assert.Equal(region[5] - region[3], 2 * region[1], 3);
    }

    [Fact]
    public void AnImageOfThePaperRatioIsKeptWhole()
    {
        using TestFiles files = new TestFiles();
        // A 200 x 300 image already has the paper's 1.5 ratio. The fit region is therefore the
        // whole image, and the crop canvas equals the image, with zero offsets.
        LayoutItem item = new LayoutItem("a.png", files.Image("a.png", 200, 300, Color.Red), 1, null);
        PrintSize paper = new PrintSize("10x15");

        Assert.Equal(new double[] { 0, 0, 200, 300 }, ImageCropper.ComputeFitRegion(paper, item));
        Assert.Equal(new double[] { 0, 0, 200, 300, 200, 300 }, ImageCropper.ComputeCropRegion(paper, item));
    }

    [Fact]
    public void DrawPhotosDrawsTheItemIntoEveryCell()
    {
        using TestFiles files = new TestFiles();
        PrintJob service = FolderService(files.Folder);
        LayoutItem item = new LayoutItem("a.png", files.Image("a.png", 30, 40, Color.Red), 1, service);
        // A cell is placed at (X, Y) with size Height x Width.
        PhotoPage page = new PhotoPage("p_10x15", 100, 150, "cut", new System.Collections.Generic.List<ProductSpec>
        {
            new ProductSpec(0, "c0", true, 1, 40, 30, 10, 10),
            new ProductSpec(1, "c1", true, 1, 40, 30, 60, 100)
        }, PrintMode.Instantanea);

        using Bitmap bitmap = new Bitmap(100, 150);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
            graphics.Clear(Color.White);
            // The page size passed here in pixels matches the bitmap, so each cell lands at its
            // own coordinates.
            page.DrawPhotos(graphics, 100, 150, item);
        }

        // Cell c0 covers x 10–40 and y 10–50, and cell c1 covers x 60–90 and y 100–140. Point (25,
        // 30) lies in c0 and (75, 120) in c1, while (5, 5) and (75, 60) fall outside both cells
        // and must stay white.
        Assert.True(TestFiles.Near(bitmap.GetPixel(25, 30), Color.Red));
        Assert.True(TestFiles.Near(bitmap.GetPixel(75, 120), Color.Red));
        Assert.True(TestFiles.Near(bitmap.GetPixel(5, 5), Color.White));
        Assert.True(TestFiles.Near(bitmap.GetPixel(75, 60), Color.White));
    }
    [Fact]
    public void AFileUnderTheRelativeMarkerIsFoundInTheRootMarkerFolder()
    {
        using TestFiles files = new TestFiles();
        string folder = files.Folder + AppHelper.SessionsFolderName + "/";
        Directory.CreateDirectory(folder + PresentationSession.RootMarker);
        // The photo exists only under the RootMarker subfolder of the sessions folder.
        string photo = files.Image(AppHelper.SessionsFolderName + "/" + PresentationSession.RootMarker + "/a.png", 10, 10, Color.Red);

        // A path that names RelativeMarker must resolve to the real file under RootMarker.
        Assert.Equal(photo, Order("order3").FindMatchingFile(folder + PresentationSession.RelativeMarker + "/a.png"));
    }
}
