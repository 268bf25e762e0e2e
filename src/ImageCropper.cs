/*
 * Works out where a LayoutItem's picture sits relative to a paper shape, and produces rendered or
 * cropped images from that. ComputeCropRegion returns six values that fit the whole picture,
 * centred, inside a frame with the paper's proportions. ComputeFitRegion returns four values
 * describing a centred cut of the picture in the paper's proportions. RenderToBitmap and
 * CropToPaper read the item's GetCropArea() values, either to size an output bitmap or to map a
 * crop onto a smaller decoded WPF image. Every method that reads the item's pixels calls
 * GetLoadedImage() only between item.Load() and item.Unload().
 */
using System;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using Size = System.Drawing.Size;
using System.Windows;

public sealed class ImageCropper
{
    //métodos usados pelo update imagem para reduzir a sobrecarga no arquivo principal

    public static Bitmap RenderToBitmap(LayoutItem item)
    {
        // GetCropArea() elements 4 and 5 set the output size; these are the last two values that
        // ComputeCropRegion returns.
        Bitmap bitmap = new Bitmap((int)item.GetCropArea()[4], (int)item.GetCropArea()[5]);

        // The canvas is filled white first, so any part of the output the picture does not cover
        // prints white.
        Graphics graphics = Graphics.FromImage(bitmap);
        item.Load();
        graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        // The whole loaded image, with its full size as the source rectangle, is drawn scaled into
        // the item's GetCropRectangle() on the canvas.
        graphics.DrawImage(item.GetLoadedImage(), item.GetCropRectangle(),
                new Rectangle(0, 0, item.GetLoadedImage().Width, item.GetLoadedImage().Height), GraphicsUnit.Pixel);
        graphics.Dispose();
        item.Unload();
        // The rendered bitmap is saved under a path made by joining the session's ProcessedFolder()
        // with the item's GetName(). No separator is added between them.
        bitmap.Save(
                AppHelper.Session.ProcessedFolder() +
                item.GetName()
                );
        // The bitmap is returned undisposed, so the caller can still use it after it has been
        // saved.
        return bitmap;
    }

    /// <summary>
    /// Maps the item's crop rectangle (GetCropArea() elements 0 to 3, in the item's pixel space)
    /// onto the pixel space of the decoded BitmapImage. If anything fails, the whole image is
    /// returned instead.
    /// </summary>
    public static CroppedBitmap CropToPaper(PrintSize paper, LayoutItem item, System.Windows.Media.Imaging.BitmapImage decoded)
    {
        try
        {
            item.Load();

            int height = item.GetLoadedImage().Height, width = item.GetLoadedImage().Width;

            item.Unload();
            double ratio = 1;
            double pixelWidth;
            double pixelHeight;

            pixelWidth = decoded.PixelWidth;
            pixelHeight = decoded.PixelHeight;

            // Long side over short side, so ratio is at least 1; for example, 4000x3000 gives
            // 1.333.
            if (width > height)
                ratio = (double)width / height;
            else
                ratio = (double)height / width;

            // This is an exact floating-point comparison. Only an identical ratio takes the
            // whole-image path below.
            if (paper.Ratio() != ratio)
            {
                int x_src = 0;
                int y_src = 0;
                int w_src = 0;
                int h_src = 0;

                // Each value is scaled from item pixels to decoded pixels. For example, item
                // 4000x3000, decoded 600x450 and crop [500, 0, 3000, 3000] give x=75, y=0,
                // w=min(600, 450)=450 and h=min(450, 450)=450. Width and height are clamped to the
                // decoded size; x and y are not.
                x_src = (int)((item.GetCropArea()[0] * pixelWidth) / width);
                y_src = (int)((item.GetCropArea()[1] * pixelHeight) / height);
                w_src = (int)Math.Min(pixelWidth, (item.GetCropArea()[2] * pixelWidth) / width);
                h_src = (int)Math.Min(pixelHeight, (item.GetCropArea()[3] * pixelHeight) / height);

                return new CroppedBitmap(decoded, new System.Windows.Int32Rect(
                x_src,
                y_src,
                w_src,
                h_src));
            }
                     
            
            // When the ratios match, the whole decoded image is used.
            return new CroppedBitmap(decoded, new System.Windows.Int32Rect(
                0,
                0,
            (int)pixelWidth,
            (int)pixelHeight));

        }
        catch (System.Exception ex)
        {
            AppHelper.LogError("Print(): Extract_status() failed", (object)null, ex);

            return new CroppedBitmap(decoded, new System.Windows.Int32Rect(
                0,
                0,
            decoded.PixelWidth, decoded.PixelHeight));
        }

        
    }

    /// <summary>
    /// Same result as the fallback in CropToPaper: a CroppedBitmap covering every pixel of the
    /// image.
    /// </summary>
    public static CroppedBitmap WholeImageCrop(System.Windows.Media.Imaging.BitmapImage image)
    {
        return new CroppedBitmap(image, new System.Windows.Int32Rect(
                                  0,
                                  0,
                image.PixelWidth, image.PixelHeight));
    }

    // x,y,w1,h1
    public static double[] ComputeCropRegion(PrintSize paper, LayoutItem item)
    {
        item.Load();
        double imageHeight = item.GetLoadedImage().Height;
        double imageWidth = item.GetLoadedImage().Width;

        item.Unload();

        double x_src,y_src;
        double ratio = 1;
        // Long side over short side, so 3000x2000 and 2000x3000 both give 1.5.
        if (imageWidth > imageHeight)
            ratio = imageWidth / imageHeight;
        else
            ratio = imageHeight / imageWidth;

        if (paper.Ratio() != ratio)
        {
            System.Console.WriteLine("AREAS DIFERENTES");
            // x_src by y_src is a frame in the paper's proportions, with each side capped at the
            // image's own side. The four branches choose whether DisplayWidth or DisplayHeight
            // scales each side. For example, with the paper shown 4 wide by 6 high and an image of
            // 4000x2000, the "h <= w" branch gives x_src=min(4000, 2000*6/4)=3000 and
            // y_src=min(2000, 4000*4/6)=2000.
            if (paper.Height() > paper.Width())
            {
                if (imageWidth <= imageHeight)
                {
                    System.Console.WriteLine("AREAS IGUAIS 33 - w < h");
                    x_src = Math.Min(imageWidth, imageHeight * paper.DisplayWidth() / paper.DisplayHeight());
                    y_src = Math.Min(imageHeight, imageWidth * paper.DisplayHeight() / paper.DisplayWidth());
                    System.Console.WriteLine("fonte w = " + imageHeight * paper.DisplayWidth() / paper.DisplayHeight());
                    System.Console.WriteLine("fonte h = " + imageWidth * paper.DisplayHeight() / paper.DisplayWidth());
                }
                else
                {
                    System.Console.WriteLine("AREAS IGUAIS 23 - h <= w");

                    x_src = Math.Min(imageWidth, (imageHeight * paper.DisplayHeight()) / paper.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * paper.DisplayWidth()) / paper.DisplayHeight());
                    System.Console.WriteLine("fonte w = " + imageHeight * paper.DisplayHeight() / paper.DisplayWidth());
                    System.Console.WriteLine("fonte h = " + imageWidth * paper.DisplayWidth() / paper.DisplayHeight());
                }
            }
            else
            {
                if (imageWidth <= imageHeight)
                {
                    x_src = Math.Min(imageWidth, imageHeight * paper.DisplayHeight() / paper.DisplayWidth());
                    y_src = Math.Min(imageHeight, imageWidth * paper.DisplayWidth() / paper.DisplayHeight());
                }
                else
                {
                    x_src = Math.Min(imageWidth, imageHeight * paper.DisplayWidth() / paper.DisplayHeight());
                    y_src = Math.Min(imageHeight, imageWidth * paper.DisplayHeight() / paper.DisplayWidth());
                }
            }

            // The largest width and height of the image's ratio that fit in x_src by y_src.
            double cropHeight = Math.Min(y_src, x_src * imageHeight / imageWidth);
            double cropWidth = Math.Min(x_src, y_src * imageWidth / imageHeight);
            System.Console.WriteLine("fonte w = " + x_src * imageHeight / imageWidth);
            System.Console.WriteLine("fonte h = " + y_src * imageWidth / imageHeight);
            // Continuing the example: cropHeight=min(2000, 3000*2000/4000)=1500 and
            // cropWidth=min(3000, 2000*4000/2000)=3000. So offsetX=0 and offsetY=250, which
            // centres the picture in the frame with bands above and below.
            double offsetX = (x_src - cropWidth) / 2;
            double offsetY = (y_src - cropHeight) / 2;

            // Six values in the order offset, crop size, frame size; the example yields [0, 250,
            // 3000, 1500, 3000, 2000].
            return new double[]{ 
                offsetX,
                offsetY,
                cropWidth,
                cropHeight,
                x_src,
                y_src};
        }
        else
        {
            // When the ratios are equal there is no offset: the crop is the whole image and the
            // frame size equals the image size.
            return new double[]{
                0,
                0,
                imageWidth,
                imageHeight, imageWidth, imageHeight};
        }
    }

    // x,y,w1,h1
    public static double[] ComputeFitRegion(PrintSize paper, LayoutItem item)
    {
        item.Load();
        double imageHeight = item.GetLoadedImage().Height;
        double imageWidth = item.GetLoadedImage().Width;

        item.Unload();

        double x_src, y_src;
        double ratio = 1;
        // The ratio here is short over long (at most 1), the opposite of ComputeCropRegion, so
        // paper.Ratio() is compared against a different value.
        if (imageHeight >= imageWidth)
            ratio = imageWidth / imageHeight;
        else
            ratio = imageHeight / imageWidth;

        if (paper.Ratio() != ratio)
        {
            System.Console.WriteLine((paper.Width() > paper.Height()) + ":" + (imageWidth > imageHeight) + ":" + (paper.Width() > paper.Height() == imageWidth > imageHeight));
            // The branches match ComputeCropRegion, but here x_src by y_src is the size of the cut
            // taken out of the image itself. For example, with the paper shown 4 by 6 where
            // Height() > Width(), and an image of 4000x2000: x_src=min(4000, 2000*6/4)=3000 and
            // y_src=min(2000, 4000*4/6)=2000.
            if (paper.Height() > paper.Width())
            {
                if (imageHeight >= imageWidth)
                {
                    x_src = Math.Min(imageWidth, (imageHeight * paper.DisplayWidth()) / paper.DisplayHeight());
                    y_src = Math.Min(imageHeight, (imageWidth * paper.DisplayHeight()) / paper.DisplayWidth());
                }
                else
                {
                    x_src = Math.Min(imageWidth, (imageHeight * paper.DisplayHeight()) / paper.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * paper.DisplayWidth()) / paper.DisplayHeight());
                }
            }
            else
            {
                if (imageHeight >= imageWidth)
                {
                    x_src = Math.Min(imageWidth, (imageHeight * paper.DisplayHeight()) / paper.DisplayWidth());
                    y_src = Math.Min(imageHeight, (imageWidth * paper.DisplayWidth()) / paper.DisplayHeight());
                }
                else
                {
                    x_src = Math.Min(imageWidth, (imageHeight * paper.DisplayWidth()) / paper.DisplayHeight());
                    y_src = Math.Min(imageHeight, (imageWidth * paper.DisplayHeight()) / paper.DisplayWidth());
                }
            }

            // The cut is centred in the image. The example gives offsetX=(4000-3000)/2=500 and
            // offsetY=0, returning [500, 0, 3000, 2000].
            double offsetX = (imageWidth - x_src) / 2;
            double offsetY =  (imageHeight - y_src) / 2;

            // Only four values here, unlike the six returned by ComputeCropRegion.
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
