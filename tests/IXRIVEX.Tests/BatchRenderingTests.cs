using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;

public class BatchRenderingTests
{
    // Two portrait cells on a 100 x 150 mm page, indexed 1 and 2 as LayoutStore numbers the
    // areas; a cell is placed at (X, Y) with size Height x Width.
    private static PhotoPage TwoSlotPage()
    {
        return new PhotoPage("b_10x15", 100, 150, "cut", new List<ProductSpec>
        {
            new ProductSpec(1, "c1", true, 1, 60, 40, 5, 10),
            new ProductSpec(2, "c2", true, 1, 60, 40, 55, 80)
        }, PrintMode.Lote);
    }

    [Fact]
    public void RenderAndSaveDrawsEachSlotInItsOwnCellTurnedAndLeavesTheEmptyOne()
    {
        using TestFiles files = new TestFiles();
        LayoutItem photo = new LayoutItem("a.png", files.Image("a.png", 200, 100, Color.Red, Color.Blue), 1, null);
        Hashtable slots = new Hashtable { { 1, photo }, { 2, null } };
        string page = files.Folder + "page.jpg";

        Assert.Equal(page, ImageExporter.RenderAndSave(TwoSlotPage(), slots, page, true));

        using Bitmap saved = new Bitmap(page);
        Assert.Equal(378, saved.Width);
        Assert.Equal(567, saved.Height);
        // Slot 1's landscape photo is turned a quarter clockwise into cell 1: its left (red) half
        // comes to the top. Cell 2 stays blank.
        Assert.True(TestFiles.Near(saved.GetPixel(95, 70), Color.Red));
        Assert.True(TestFiles.Near(saved.GetPixel(95, 230), Color.Blue));
        Color empty = saved.GetPixel(283, 415);
        Assert.False(TestFiles.Near(empty, Color.Red) || TestFiles.Near(empty, Color.Blue));
    }

    [Fact]
    public void RenderingAgainToTheSamePathReplacesThePage()
    {
        using TestFiles files = new TestFiles();
        LayoutItem photo = new LayoutItem("a.png", files.Image("a.png", 100, 200, Color.Red), 1, null);
        string page = files.Folder + "page.jpg";
        ImageExporter.RenderAndSave(TwoSlotPage(), new Hashtable { { 1, null } }, page, true);
        long emptyLength = new FileInfo(page).Length;

        Assert.Equal(page, ImageExporter.RenderAndSave(TwoSlotPage(), new Hashtable { { 1, photo } }, page, true));

        Assert.NotEqual(emptyLength, new FileInfo(page).Length);
    }

    [Fact]
    public void APageAddedAfterARemovalTakesAFileOfItsOwn()
    {
        // The session constructor reaches the database (WPF), which cannot load under Mono.
        PresentationSession session = (PresentationSession)FormatterServices.GetUninitializedObject(typeof(PresentationSession));
        session.Pages(new Hashtable());
        session.TemplateFolder("pages-");
        AppHelper.Session = session;
        for (int i = 0; i < 3; i++)
        {
            session.AddPage(TwoSlotPage(), null);
        }

        session.RemovePage((ScanBatch)session.Pages()[1]);
        session.AddPage(TwoSlotPage(), null);

        Assert.Equal(3, session.Pages().Values.Cast<ScanBatch>().Select(page => page.GetFilePath()).Distinct().Count());
    }
}
