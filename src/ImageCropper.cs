using System;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using Size = System.Drawing.Size;
using System.Windows;

public sealed class ImageCropper
{
    //métodos usados pelo update imagem para reduzir a sobrecarga no arquivo principal

    public static Bitmap RenderToBitmap(LayoutItem a)
    {
        // GetCropArea() elements 4 and 5 set the output size; these are the last two values that
        // ComputeCropRegion returns.
        Bitmap bitmap = new Bitmap((int)a.GetCropArea()[4], (int)a.GetCropArea()[5]);

        Graphics rg = Graphics.FromImage(bitmap);
        a.Load();
        rg.FillRectangle(Brushes.White, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        rg.DrawImage(a.axg(), a.axo(),
                new Rectangle(0, 0, a.axg().Width, a.axg().Height), GraphicsUnit.Pixel);
        rg.Dispose();
        a.Unload();
        // The rendered bitmap is saved under a path made by joining the session's ProcessedFolder()
        // with the item's GetName(). No separator is added between them.
        bitmap.Save(
                AppHelper.Session.ProcessedFolder() +
                a.GetName()
                );
        return bitmap;
    }

    /// <summary>
    /// Maps the item's crop rectangle (GetCropArea() elements 0 to 3, in the item's pixel space)
    /// onto the pixel space of the decoded BitmapImage c. If anything fails, the whole image is
    /// returned instead.
    /// </summary>
    public static CroppedBitmap CropToPaper(PrintSize a, LayoutItem b, System.Windows.Media.Imaging.BitmapImage c)
    {
        try
        {
            b.Load();

            int height = b.axg().Height, width = b.axg().Width;

            b.Unload();
            double ratio = 1;
            double pixelWidth;
            double pixelHeight;

            pixelWidth = c.PixelWidth;
            pixelHeight = c.PixelHeight;

            // The ratio is always at least 1 (long side over short side), so orientation does not
            // change the comparison.
            if (width > height)
                ratio = (double)width / height;
            else
                ratio = (double)height / width;

            // Exact floating-point comparison: even a tiny difference in ratio leads to the crop
            // path.
            if (a.Ratio() != ratio)
            {
                int x_src = 0;
                int y_src = 0;
                int w_src = 0;
                int h_src = 0;

                // Example: an item 4000 wide decoded at 600 gives crop x 1000 -> 150. Width and
                // height are clamped so they cannot exceed the decoded size.
                x_src = (int)((b.GetCropArea()[0] * pixelWidth) / width);
                y_src = (int)((b.GetCropArea()[1] * pixelHeight) / height);
                w_src = (int)Math.Min(pixelWidth, (b.GetCropArea()[2] * pixelWidth) / width);
                h_src = (int)Math.Min(pixelHeight, (b.GetCropArea()[3] * pixelHeight) / height);

                return new CroppedBitmap(c, new System.Windows.Int32Rect(
                x_src,
                y_src,
                w_src,
                h_src));
            }
                     
            
            return new CroppedBitmap(c, new System.Windows.Int32Rect(
                0,
                0,
            (int)pixelWidth,
            (int)pixelHeight));

        }
        catch (System.Exception x)
        {
            AppHelper.LogError("Print(): Extract_status() failed", (object)null, x);

            return new CroppedBitmap(c, new System.Windows.Int32Rect(
                0,
                0,
            (int)c.PixelWidth, (int)c.PixelHeight));
        }

        
    }

    public static CroppedBitmap WholeImageCrop(System.Windows.Media.Imaging.BitmapImage a)
    {
        return new CroppedBitmap(a, new System.Windows.Int32Rect(
                                  0,
                                  0,
                a.PixelWidth, a.PixelHeight));
    }

    // x,y,w1,h1
    public static double[] ComputeCropRegion(PrintSize a, LayoutItem b)
    {
        b.Load();
        double imageHeight = b.axg().Height;
        double imageWidth = b.axg().Width;

        b.Unload();

        double x_src,y_src;
        double ratio = 1;
        // The ratio is long over short, the same convention as in CropToPaper.
        if (imageWidth > imageHeight)
            ratio = imageWidth / imageHeight;
        else
            ratio = imageHeight / imageWidth;

        if (a.Ratio() != ratio)
        {
            System.Console.WriteLine("AREAS DIFERENTES");
            if (a.Height() > a.Width())
            {
                if (imageWidth <= imageHeight)
                {
                    System.Console.WriteLine("AREAS IGUAIS 33 - w < h");
                    x_src = Math.Min(imageWidth, imageHeight * a.DisplayWidth() / a.DisplayHeight());
                    y_src = Math.Min(imageHeight, imageWidth * a.DisplayHeight() / a.DisplayWidth());
                    System.Console.WriteLine("fonte w = " + imageHeight * a.DisplayWidth() / a.DisplayHeight());
                    System.Console.WriteLine("fonte h = " + imageWidth * a.DisplayHeight() / a.DisplayWidth());
                }
                else
                {
                    System.Console.WriteLine("AREAS IGUAIS 23 - h <= w");

                    x_src = Math.Min(imageWidth, (imageHeight * a.DisplayHeight()) / a.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * a.DisplayWidth()) / a.DisplayHeight());
                    System.Console.WriteLine("fonte w = " + imageHeight * a.DisplayHeight() / a.DisplayWidth());
                    System.Console.WriteLine("fonte h = " + imageWidth * a.DisplayWidth() / a.DisplayHeight());
                }
            }
            else
            {
                if (imageWidth <= imageHeight)
                {
                    x_src = Math.Min(imageWidth, imageHeight * a.DisplayHeight() / a.DisplayWidth());
                    y_src = Math.Min(imageHeight, imageWidth * a.DisplayWidth() / a.DisplayHeight());
                }
                else
                {
                    x_src = Math.Min(imageWidth, imageHeight * a.DisplayWidth() / a.DisplayHeight());
                    y_src = Math.Min(imageHeight, imageWidth * a.DisplayHeight() / a.DisplayWidth());
                }
            }

            // The w and h names are crossed here: h is fitted against x_src and is returned as the
            // width.
            double w = Math.Min(y_src, x_src * imageHeight / imageWidth);
            double h = Math.Min(x_src, y_src * imageWidth / imageHeight);
            System.Console.WriteLine("fonte w = " + x_src * imageHeight / imageWidth);
            System.Console.WriteLine("fonte h = " + y_src * imageWidth / imageHeight);
            double offsetX = (x_src - h) / 2;
            double offsetY = (y_src - w) / 2;

            return new double[]{ 
                offsetX,
                offsetY,
                h,
                w,
                x_src,
                y_src};
        }
        else
        {
            return new double[]{
                0,
                0,
                imageWidth,
                imageHeight, imageWidth, imageHeight};
        }
    }

    // x,y,w1,h1
    public static double[] ComputeFitRegion(PrintSize a, LayoutItem b)
    {
        b.Load();
        double imageHeight = b.axg().Height;
        double imageWidth = b.axg().Width;

        b.Unload();

        double x_src, y_src;
        double ratio = 1;
        // The ratio here is short over long (at most 1), the opposite of ComputeCropRegion, so
        // a.Ratio() is compared against a different value.
        if (imageHeight >= imageWidth)
            ratio = imageWidth / imageHeight;
        else
            ratio = imageHeight / imageWidth;

        if (a.Ratio() != ratio)
        {
            System.Console.WriteLine((a.Width() > a.Height()) + ":" + (imageWidth > imageHeight) + ":" + (a.Width() > a.Height() == imageWidth > imageHeight));
            if (a.Height() > a.Width())
            {
                if (imageHeight >= imageWidth)
                {
                    x_src = Math.Min(imageWidth, (imageHeight * a.DisplayWidth()) / a.DisplayHeight());
                    y_src = Math.Min(imageHeight, (imageWidth * a.DisplayHeight()) / a.DisplayWidth());
                }
                else
                {
                    x_src = Math.Min(imageWidth, (imageHeight * a.DisplayHeight()) / a.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * a.DisplayWidth()) / a.DisplayHeight());
                }
            }
            else
            {
                if (imageHeight >= imageWidth)
                {
                    x_src = Math.Min(imageWidth, (imageHeight * a.DisplayHeight()) / a.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * a.DisplayWidth()) / a.DisplayHeight());
                }
                else
                {
                    x_src = Math.Min(imageWidth, (imageHeight * a.DisplayWidth()) / a.DisplayHeight());
                    y_src = Math.Min(imageHeight, (imageWidth * a.DisplayHeight()) / a.DisplayWidth());
                }
            }

            // Centring offsets, e.g. a 1200-wide image with x_src 900 gives offsetX 150.
            double offsetX = (imageWidth - x_src) / 2;
            double offsetY =  (imageHeight - y_src) / 2;

            return new double[]{ 
                offsetX,
                offsetY,
                x_src,
                y_src};
            
        }
        else
        {
            // x,y,w1,h1
            return new double[]{
                0,
                0,
                imageWidth,
                imageHeight};
        }
    }
}
