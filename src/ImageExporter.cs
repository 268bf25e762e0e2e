/*
 * Writes page and photo images to disk with System.Drawing. Every writer first clears the
 * destination through DeleteIfExist and gives up, returning null or nothing, when the old file
 * cannot be removed. RenderAndSave draws a whole page layout into a bitmap sized from the page
 * cell. CropAndSave either rotates and crops a source bitmap or insets it within white margins.
 * Drawing and saving failures are logged and reported as a null result rather than thrown.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;

/// <summary>
/// Genera, recorta, gira y guarda las imagenes de las paginas
/// </summary>
internal sealed class ImageExporter
{
    public ImageExporter()
    {
    }

    public static string PathPrefix = "ERROR_PROCESS_ONLY";
    public static string LogCategory = "ERROR_STANDARD";

    public static string CopyImage(PhotoPage page, LayoutItem item, string Dest)
    {
        if (!DeleteIfExist(Dest))
            return null;
        File.Copy(item.GetPath(), Dest);
        return Dest;
    }

    public static string RenderAndSave(PhotoPage page, Hashtable photos, string Dest, bool isFilled)
    {
        try
        {
            if (!DeleteIfExist(Dest))
                return null;

            // The factor is 96/25.4, the pixels per millimetre at 96 DPI; a cell width of 100
            // becomes round(377.95) = 378 pixels.
            int standardPicWidth = (int)Math.Round(page.GetCellWidth() * 3.7795275590551185);
            int standardPicHeight = (int)Math.Round(page.GetCellHeight() * 3.7795275590551185);

            using Bitmap newBitmap = new Bitmap(standardPicWidth, standardPicHeight);
            using (Graphics graphics = Graphics.FromImage(newBitmap))
                page.DrawBatch(graphics, newBitmap.Width, newBitmap.Height, photos);

            using Bitmap copy = new Bitmap(newBitmap);
            copy.Save(Dest, ImageFormat.Jpeg);
            return Dest;
        }
        catch (Exception ex)
        {
            AppHelper.LogError(StringResources.Get(-108799109), (object)null, ex);
        }
        return null;
    }

    public static void SaveBitmap(string Dest, Bitmap img)
    {
        if (!DeleteIfExist(Dest))
            return;

        try
        {
            img.Save(Dest, GetImageFormat(Dest.Split('.')));
        }
        catch (Exception e)
        {
            AppHelper.LogError(typeof(ImageExporter), StringResources.Get(-108799216), e);
        }
    }

    /// <summary>
    /// cropArea holds x, y, width and height in pixels of the rotated source; without it the whole
    /// source is scaled into the result, inset by margin on every side. On success both the result
    /// and the caller's source bitmap are disposed; on failure the code disposes neither.
    /// </summary>
    public static string CropAndSave(string Dest, Bitmap source, double[] cropArea, System.Windows.Point margin, double factor, double angle, bool flag, float resolution, double[] extra)
    {
        try
        {
            Bitmap result;
            if (cropArea != null)
            {
                int width = Convert.ToInt32(cropArea[2]);
                int height = Convert.ToInt32(cropArea[3]);
                result = new Bitmap(width, height);
                result.SetResolution(resolution, resolution);
                Rectangle destRect = new Rectangle(0, 0, result.Width, result.Height);
                Rectangle sourceRect = new Rectangle(Convert.ToInt32(cropArea[0]), Convert.ToInt32(cropArea[1]), width, height);
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    graphics.FillRectangle(Brushes.White, destRect);
                    using (Bitmap rotated = Rotate(source, angle))
                        graphics.DrawImage(rotated, destRect, sourceRect, GraphicsUnit.Pixel);
                }
            }
            else
            {
                result = new Bitmap(source.Width, source.Height);
                result.SetResolution(resolution, resolution);
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, result.Width, result.Height));
                    // Example: a 1000 by 800 source with margin (10, 20) is drawn at (10, 20) into
                    // a 980 by 760 area on a 1000 by 800 white canvas.
                    graphics.DrawImage(source, new Rectangle((int)margin.X, (int)margin.Y, result.Width - (int)(margin.X * 2d), result.Height - (int)(margin.Y * 2d)), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
                }
            }

            result.Save(Dest, GetImageFormat(Dest.Split('.')));
            result.Dispose();
            source.Dispose();
            return Dest;
        }
        catch (Exception e)
        {
            AppHelper.LogError(typeof(ImageExporter), StringResources.Get(-108798770), e);
        }
        return null;
    }

    /// <summary>
    /// Changes the resolution of the caller's bitmap itself to 72 DPI before saving it in the
    /// session backup folder under the item's name.
    /// </summary>
    public static void SaveWithResolution(Bitmap img, LayoutItem item)
    {
        string Dest = AppHelper.Session.BackupFolder() + item.GetName();
        img.SetResolution(72f, 72f);
        SaveBitmap(Dest, img);
    }

    /// <summary>
    /// Null or empty paths are ignored and a missing file is not an error; a failure in File.Delete
    /// propagates to the caller.
    /// </summary>
    internal static void DeleteFile(string path)
    {
        if (path == null || path == string.Empty)
            return;

        if (File.Exists(path))
        {
            File.Delete(path);
            AppHelper.LogInfo(StringResources.Get(-108798729) + path, LogCategory);
        }
    }

    /// <summary>
    /// Elimina la imagen, si no se puede devuelve false
    /// </summary>
    internal static bool DeleteIfExist(string Dest)
    {
        // Returns true when the file is absent or has been removed. On a failed delete it logs,
        // and unless the path contains PresentationSession.RelativeMarker it waits one second and
        // tries once more before returning false.
        if (File.Exists(Dest))
        {
            try
            {
                File.Delete(Dest);
                return true;
            }
            catch (Exception e)
            {
                AppHelper.LogError(StringResources.Get(-108798841), (object)null, e);
                if (!Dest.Contains(PresentationSession.RelativeMarker))
                {
                    Thread.Sleep(1000);
                    try { File.Delete(Dest); return true; }
                    catch (Exception ex) { AppHelper.LogError(StringResources.Get(-108798841), (object)null, ex); return false; }
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes the last piece of the split path, lower-cased: a.PNG gives Png, a.gif gives Gif, and
    /// anything else, including a path with no dot, gives Jpeg.
    /// </summary>
    private static ImageFormat GetImageFormat(string[] ext)
    {
        string extension = ext.Last().ToLower();
        if ("gif" == extension)
            return ImageFormat.Gif;
        else if ("png" == extension)
            return ImageFormat.Png;

        return ImageFormat.Jpeg;
    }

    private static Bitmap Rotate(Bitmap img, double angle)
    {
        // Angles that are not multiples of 90 are drawn on a larger canvas that fits the turned
        // image. Example: 400 by 300 at 30 degrees gives 496 by 459 with offsets 48 and 79, and
        // the transform turns about (248, 229), the new canvas centre.
        if (angle % 90d != 0d)
        {
            double width = img.Width;
            double height = img.Height;
            double normalized = Math.Abs(angle);
            // Folding into 0 to 90 keeps sine and cosine positive for the size calculation, so 120
            // is sized as 60; the drawing itself still uses the signed angle.
            if (normalized > 90d)
                normalized = 180d - normalized;

            double radians = 0.0174532925 * normalized;
            double sin = Math.Sin(radians);
            double cos = Math.Cos(radians);
            int newWidth = (int)(height * sin + width * cos);
            int newHeight = (int)(width * sin + height * cos);
            int offsetX = (newWidth - img.Width) / 2;
            int offsetY = (newHeight - img.Height) / 2;

            Bitmap rotated = new Bitmap(newWidth, newHeight);
            rotated.SetResolution(img.HorizontalResolution, img.VerticalResolution);
            Graphics graphics = Graphics.FromImage(rotated);
            graphics.TranslateTransform(img.Width / 2 + offsetX, img.Height / 2 + offsetY);
            graphics.RotateTransform(Convert.ToSingle(angle));
            graphics.TranslateTransform(-img.Width / 2 - offsetX, -img.Height / 2 - offsetY);
            graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, newWidth, newHeight));
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.DrawImage(img, offsetX, offsetY);
            graphics.Dispose();
            return rotated;
        }

        Bitmap copy = new Bitmap(img);
        copy.SetResolution(img.HorizontalResolution, img.VerticalResolution);
        // Only exactly 90 and -90 are turned, clockwise and counter-clockwise; any other multiple
        // of 90, including 0 and 180, returns an unrotated copy.
        if (angle == -90d)
            copy.RotateFlip(RotateFlipType.Rotate270FlipNone);
        else if (angle == 90d)
            copy.RotateFlip(RotateFlipType.Rotate90FlipNone);
        return copy;
    }
}
