using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Point = System.Drawing.Point;

/// <summary>
/// Shared WPF helpers for the preview grid, image loading and toggling button images. The screen
/// size is read once, when the class is first used.
/// </summary>
internal sealed class UiHelper
{
    public static int ScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
    public static int ScreenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

    public static readonly string OpenImageSuffix = "open.png", SelectImageSuffix = "select.png";

    // Clean a dynamic Grid
    public static void ClearGrid(System.Windows.Controls.Grid grid)
    {
        grid.Children.Clear();
        grid.RowDefinitions.Clear();
        grid.ColumnDefinitions.Clear();
    }

    /// <returns> Number of Columns</returns>
    // Cria um grid para ser usado no preview
    public static int BuildGridDefinitions(int count, System.Windows.Controls.Grid grid, int columns, int minRows)
    {
        // When columns is -1, the column count is derived as count/minRows + 1, e.g. count=10,
        // minRows=3 gives 4 columns. A minRows of 0 throws.
        if (columns == -1) columns = count / minRows + 1;

        // Rows come to count/columns + 1 but never fewer than minRows, e.g. count=10, columns=4
        // gives 3 rows, raised to minRows if minRows is larger. The return value is the column count.
        int rows = count / columns + 1;
        rows = rows < minRows ? minRows : rows;

        for (int i = 0; i < columns; i++)
        {
            System.Windows.Controls.ColumnDefinition column = new System.Windows.Controls.ColumnDefinition();
            grid.ColumnDefinitions.Add(column);
        }

        for (int i = 0; i < rows; i++)
        {
            System.Windows.Controls.RowDefinition row = new System.Windows.Controls.RowDefinition();
            grid.RowDefinitions.Add(row);
        }

        return columns;
    }

    public static System.Windows.Media.Imaging.BitmapImage LoadBitmap(string path)
    {
        try
        {
            System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            // OnLoad together with IgnoreImageCache reads the file fully at EndInit and skips the
            // WPF cache, so a changed file on disk is read again.
            bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
            bitmap.UriSource = new System.Uri(path);
            // Decoding is capped at 600 pixels wide, with the height scaled to match, to keep
            // preview memory low.
            bitmap.DecodePixelWidth = 600;
            bitmap.EndInit();
            return bitmap;
        }
        catch (System.Exception ex)
        {
            AppHelper.LogError(typeof(UiHelper), "Problema no Resize_Image ao tentar carregar imagem", ex);
            return null;
        }
    }

    /// <summary>
    /// When addSuffix is true, the suffix is added before the extension of the button's image URI,
    /// unless it is already there. When addSuffix is false, the suffix is removed wherever it appears.
    /// </summary>
    public static void SwapButtonImage(object source, bool addSuffix, string suffix)
    {
        try
        {
            System.Windows.Controls.Button button = source as System.Windows.Controls.Button;

            if (button != null)
            {
                System.Windows.Media.ImageBrush brush = button.Background as System.Windows.Media.ImageBrush;

                if (brush != null)
                {
                    string uri = brush.ImageSource.ToString();

                    if (!addSuffix)
                    {
                        uri = uri.Replace(suffix, string.Empty);
                    }
                    else if (!uri.Contains(suffix))
                    {
                        // The suffix goes before the last dot, that of the extension.
                        uri = uri.Insert(uri.LastIndexOf('.'), suffix);
                    }

                    button.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri(uri)));
                    brush = null;
                }
            }
        }
        catch (System.Exception ex)
        {
            AppHelper.LogError(typeof(UiHelper), "Erro ao trocar a cor do botão", ex);
        }
    }
}
