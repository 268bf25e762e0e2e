/*
 * Describes one photo page layout and draws images into its slots. A page holds a caption and
 * subtitle, a cell width and height, its ProductSpec slots, a lock flag, a timestamp, an
 * orientation flag and a PrintMode. Both constructors fill the fields through the setters and then
 * raise scale to the largest slot Number(). All three drawing methods follow one pattern:
 * MeasureConverter.FitRectangleCentered fits the cell size into the given drawing size, then
 * MeasureConverter.ComputeScaledRectangle turns each slot into a rectangle inside that area.
 * DrawPhotos repeats one item in every slot, DrawBatch places a different item in each slot, and
 * RenderTo draws only empty slot frames as a WPF preview.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public sealed class PhotoPage
{
    private static readonly int Margin = 20;
    private static readonly int ResizeOffset = 7;
    private static readonly int OuterMargin = 30;
    private static readonly float ScaleFactor = 1f;

    private int scale = 1;
    /// <summary>
    /// Set from the photo list's count, and only in the constructors.
    /// </summary>
    private double photoCount = 1;

    private string caption;
    private string subtitle;
    private System.Drawing.Bitmap bitmap;
    private string reference;
    private string footer;
    private double cellWidth;
    private double cellHeight;
    private bool isLocked;

    private long timestamp;
    private List<ProductSpec> photos;
    private List<ProductSpec> thumbnails;
    private List<ProductSpec> selected;
    private bool isLandscape;

    private PrintMode mode;

    //construct banco single
    public PhotoPage(string caption, string subtitle, string footer, string reference, double cellWidth, double cellHeight, bool isLocked, List<ProductSpec> photos, long timestamp, bool isLandscape, PrintMode mode)
    {
        SetCaption(caption);
        SetSubtitle(subtitle);
        SetFooter(footer);
        SetReference(reference);
        SetCellWidth(cellWidth);
        SetCellHeight(cellHeight);
        SetIsLocked(isLocked);
        SetPhotos(photos);
        // The photo list must not be null. photoCount keeps this count even if SetPhotos later
        // replaces the list.
        this.photoCount = GetPhotos().Count;
        SetTimestamp(timestamp);
        SetIsLandscape(isLandscape);
        SetMode(mode);
        // Scale ends as the largest Number() among the photos, never below its starting value of
        // 1; an empty list leaves it at 1.
        foreach (ProductSpec spec in GetPhotos())
        {
            if (spec.Number() > GetScale())
                SetScale(spec.Number());
        }
    }

    //construct marketplace
    public PhotoPage(string caption, double cellWidth, double cellHeight, string orientation, List<ProductSpec> photos, PrintMode mode)
    {
        SetCaption(caption);
        // The subtitle is the text after the last underscore of the caption, or the whole caption
        // if it has none; for example, "a_b_c" gives "c".
        SetSubtitle(caption.Split(new char[] { '_' }).Last());
        SetFooter(string.Empty);
        SetReference(string.Empty);
        SetCellWidth(cellWidth);
        SetCellHeight(cellHeight);
        SetIsLocked(false);
        SetPhotos(photos);
        this.photoCount = GetPhotos().Count;
        // Marketplace pages start unlocked, with an empty footer and reference and a zero
        // timestamp.
        SetTimestamp(0);
        // Only the orientation equal to SettingKeys.LandscapeKey marks the page as landscape; a null
        // orientation throws.
        SetIsLandscape(orientation.Equals(SettingKeys.LandscapeKey));
        SetMode(mode);
        // Same scale rule as in the other constructor.
        foreach (ProductSpec spec in GetPhotos())
        {
            if (spec.Number() > GetScale())
                SetScale(spec.Number());
        }
    }

    public int GetScale()
    {
        return scale;
    }

    public void SetScale(int value)
    {
        this.scale = value;
    }

    public string GetCaption()
    {
        return this.caption;
    }

    public void SetCaption(string value)
    {
        this.caption = value;
    }

    public string GetSubtitle()
    {
        return subtitle;
    }

    public void SetSubtitle(string value)
    {
        subtitle = value;
    }

    private string GetReference()
    {
        return reference;
    }

    private void SetReference(string value)
    {
        reference = value;
    }

    public string GetFooter()
    {
        return footer;
    }

    public void SetFooter(string value)
    {
        footer = value;
    }

    public double GetCellWidth()
    {
        return cellWidth;
    }
    public void SetCellWidth(double value)
    {
        cellWidth = value;
    }

    public double GetCellHeight()
    {
        return cellHeight;
    }

    public void SetCellHeight(double value)
    {
        cellHeight = value;
    }

    public bool GetIsLocked()
    {
        return isLocked;
    }

    public void SetIsLocked(bool value)
    {
        isLocked = value;
    }

    public long GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(long value)
    {
        timestamp = value;
    }

    public List<ProductSpec> GetPhotos()
    {
        return photos;
    }

    public void SetPhotos(List<ProductSpec> value)
    {
        photos = value;
    }

    public List<ProductSpec> GetThumbnails()
    {
        return thumbnails;
    }

    public void SetThumbnails(List<ProductSpec> value)
    {
        thumbnails = value;
    }

    public List<ProductSpec> GetSelected()
    {
        return selected;
    }

    public void SetSelected(List<ProductSpec> value)
    {
        selected = value;
    }

    public bool GetIsLandscape()
    {
        return isLandscape;
    }

    public void SetIsLandscape(bool value)
    {
        isLandscape = value;
    }

    public PrintMode GetMode()
    {
        return mode;
    }

    public void SetMode(PrintMode value)
    {
        mode = value;
    }

    /// <summary>
    /// Draws the same item into every slot, loading it again for each slot. A failure in one slot
    /// is logged and the loop moves on to the next.
    /// </summary>
    public void DrawPhotos(System.Drawing.Graphics graphics, int width, int height, LayoutItem item)
    {
        // area is the drawing region that every slot rectangle below is computed against.
        System.Drawing.Rectangle area = MeasureConverter.FitRectangleCentered(width, height, GetCellWidth(), GetCellHeight());
        foreach (ProductSpec spec in GetPhotos())
        {
            try
            {
                item.Load();
                System.Drawing.Image image = item.GetLoadedImage();

                System.Drawing.Rectangle target = MeasureConverter.ComputeScaledRectangle(this, spec, area);
                
                // The branch follows the item's mode, not the page's own mode. In Instantanea,
                // only the item's crop rectangle of the image is drawn, stretched to fill the
                // slot.
                if (item.GetMode() == PrintMode.Instantanea)
                {
                    MeasureConverter.ScaleRectangle(item.GetCropRectangle(), target);
                    graphics.DrawImage(image, target, item.GetCropRectangle(), System.Drawing.GraphicsUnit.Pixel);
                }
                else
                {
                    // Other modes fit the whole image inside the slot, keeping its shape, and
                    // centre it. For example, slot 300x200 and image 4000x2000 give h=min(200,
                    // 300*2000/4000)=150, w=min(300, 200*4000/2000)=300, x=0 and y=25. The
                    // products use integer division, so fractions are dropped before Min is
                    // applied.
                    double h = System.Math.Min(target.Height, (target.Width * image.Height) / image.Width);

                    double w = System.Math.Min(target.Width, (target.Height * image.Width) / image.Height);

                    double x = (target.Width - w) / 2;
                    double y = (target.Height - h) / 2;

                    MeasureConverter.ScaleRectangle(item.GetCropRectangle(), target);
                    graphics.DrawImage(image, new System.Drawing.Rectangle((int)(target.X + x),
                                                                (int)(target.Y + y), (int)w, (int)h)
                        , new System.Drawing.Rectangle(0, 0, image.Width, image.Height), System.Drawing.GraphicsUnit.Pixel);
                }
                // The image from GetLoadedImage() is disposed after each cell, so Load() reads a
                // fresh image for every cell.
                image.Dispose();
            }
            catch (System.Exception e)
            {
                AppHelper.LogError("Problema no pipPicture ao tentar desenhar a imagem: " + item.GetName(), this, e);
            }
        }
        
    }

    /// <summary>
    /// Draws each item into the photo cell whose Index() is its key in the hashtable, the key
    /// ScanBatch gives each slot. Cells with no item stay blank.
    /// </summary>
    public void DrawBatch(System.Drawing.Graphics graphics, int width, int height, System.Collections.Hashtable items)
    {
        // Unlike DrawPhotos, this washes the background first. FillBackground starts at the
        // graphics origin regardless of area's position.
        System.Drawing.Rectangle area = MeasureConverter.FitRectangleCentered(width, height, GetCellWidth(), GetCellHeight());

        FillBackground(graphics, area);

        foreach (ProductSpec spec in GetPhotos())
        {
            // items must hold LayoutItem values. A value of any other type throws
            // InvalidCastException here, outside the try, which ends the whole drawing.
            LayoutItem item = (LayoutItem)items[spec.Index()];
            if (item != null)
            {
                try
                {
                    item.Load();
                    System.Drawing.Image image = item.GetLoadedImage();
                    // The image is given a quarter turn when it and the slot are both taller than
                    // wide, or both wider than tall. A square image or slot is never turned.
                    // RotateFlip changes the loaded image in place, and that image is disposed
                    // below.
                    if ((image.Width < image.Height && spec.Height() > spec.Width()) || (image.Width > image.Height && spec.Height() < spec.Width()))
                    {
                        image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                    }

                    System.Drawing.Rectangle pic_destino = MeasureConverter.ComputeScaledRectangle(this, spec, area);
                    // This rectangle is used as the source, so only that pixel region of the image
                    // is stretched into the slot.
                    System.Drawing.Rectangle retangulo = MeasureConverter.FitRectangleCentered(image.Width, image.Height, pic_destino.Width, pic_destino.Height);
                    graphics.DrawImage(image, pic_destino, retangulo, System.Drawing.GraphicsUnit.Pixel);
                    
                    image.Dispose();

                    // isLoaded is cleared once the image is disposed, and again in the catch, so
                    // the item is not left flagged as loaded either way.
                    item.isLoaded = false;
                    
                }
                catch (System.Exception e)
                {
                    item.isLoaded = false;
                    AppHelper.LogError("Problema no pipPicture ao tentar desenhar a imagem: " + item.GetName() + " com a imagem da PON!", this, e);
                }
            }                               
        }
    }

    /// <summary>
    /// Builds a preview that shows only slot frames and mask images, with no photos, fitted to the
    /// WPF control's Width and Height.
    /// </summary>
    public void RenderTo(System.Windows.Controls.Image target)
    {
        try
        {
            System.Drawing.Bitmap canvas;
            System.Drawing.Graphics graphics;
            System.Drawing.Rectangle area = MeasureConverter.FitRectangleCentered(target.Width, target.Height, GetCellWidth(), GetCellHeight());
            // The canvas is only as large as the fitted area, and the wash below is drawn at the
            // canvas origin.
            canvas = new System.Drawing.Bitmap(area.Width, area.Height);
            graphics = System.Drawing.Graphics.FromImage(canvas);
            FillBackground(graphics, new System.Drawing.Rectangle(0, 0, area.Width, area.Height));

            System.Drawing.Rectangle retangulo;
            foreach (ProductSpec spec in GetPhotos())
            {
                retangulo = MeasureConverter.ComputeScaledRectangle(this, spec, area);
                DrawCellFrame(graphics, retangulo);
            }

            // WPF copies the HBITMAP from GetHbitmap into its own source, so the handle is freed
            // with DeleteObject right after.
            System.IntPtr hBitmap = canvas.GetHbitmap();
            target.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero,
               System.Windows.Int32Rect.Empty,
               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);

            graphics.Dispose();
            canvas.Dispose();
        }
        catch (System.Exception e)
        {
            AppHelper.LogError("Problema no pipName ao tentar desenhar a imagem: " + GetSubtitle(), this, e);
        }
    }

    /// <summary>
    /// Imported from gdi32 so RenderTo can free the HBITMAP it creates.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("gdi32.dll")]
    private static extern bool DeleteObject(System.IntPtr hObject);

    /// <summary>
    /// Only area's width and height are used; the fill always starts at (0, 0). Alpha 100 makes the
    /// white translucent over anything already drawn.
    /// </summary>
    private void FillBackground(System.Drawing.Graphics graphics, System.Drawing.Rectangle area)
    {
        //area total da impressao
        System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 255, 255, 255));
        graphics.FillRectangle(brush, new System.Drawing.Rectangle(0, 0, area.Width, area.Height));
        brush.Dispose();
    }

    /// <summary>
    /// Unlike FillBackground, this fills area at its own position, using a translucent dark grey
    /// with alpha 100.
    /// </summary>
    private void FillShadedArea(System.Drawing.Graphics graphics, System.Drawing.Rectangle area)
    {
        System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 50, 50, 50));
        graphics.FillRectangle(brush, area);
        brush.Dispose();
    }

    private void FillPrintableArea(System.Drawing.Graphics graphics, System.Drawing.Rectangle area)
    {
        System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 232, 102, 255));
        graphics.FillRectangle(brush, area);
        brush.Dispose();
    }

    /// <summary>
    /// Outlines the slot with a 3-pixel pen in the same opaque colour as FillPrintableArea, then
    /// draws the localized mask bitmap over it.
    /// </summary>
    private void DrawCellFrame(System.Drawing.Graphics graphics, System.Drawing.Rectangle cell)
    {
        System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 232, 102, 255));
        System.Drawing.Pen pen = new System.Drawing.Pen(brush, 3);
        graphics.DrawRectangle(pen, cell);

        System.Drawing.Bitmap resizedMask = LocalizedResources.GetMaskBitmap();
        System.Console.Write(cell.X.ToString() + "," + cell.Y.ToString() + "," + cell.Width.ToString() + "," + cell.Height.ToString() + ":");
        System.Drawing.Rectangle maskArea;
        // The mask's own pixel size goes through ScaleRectangle against the cell and then through
        // PadRectangle; the result is where the mask is drawn. The coordinates before and after
        // are written to the console.
        maskArea = MeasureConverter.PadRectangle(cell, MeasureConverter.ScaleRectangle(cell, new System.Drawing.Rectangle(0, 0, resizedMask.Width, resizedMask.Height)));
        System.Console.WriteLine(maskArea.X.ToString() + "," + maskArea.Y.ToString() + "," + maskArea.Width.ToString() + "," + maskArea.Height.ToString());
        graphics.DrawImage(resizedMask, maskArea);
        // The pen and brush are created on each call and released here.
        pen.Dispose();
        brush.Dispose();
    }
}
