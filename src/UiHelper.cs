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

    public static readonly string ImagesPath = "open.png", ConfigPath = "select.png";

    // Clean a dynamic Grid
    public static void ClearGrid(System.Windows.Controls.Grid a)
    {
        a.Children.Clear();
        a.RowDefinitions.Clear();
        a.ColumnDefinitions.Clear();
    }

    /// <returns> Number of Columns</returns>
    // Cria um grid para ser usado no preview
    public static int BuildGridDefinitions(int a, System.Windows.Controls.Grid b, int e, int d)
    {
        // When e is -1, the column count is derived as a/d + 1, e.g. a=10, d=3 gives 4 columns. A
        // d of 0 throws.
        if (e == -1) e = a / d + 1;

        // Rows come to a/e + 1 but never fewer than d, e.g. a=10, e=4 gives 3 rows, raised to d if
        // d is larger. The return value is the column count.
        int c = a / e + 1;
        c = c < d ? d : c;

        for (int v = 0; v < e; v++)
        {
            System.Windows.Controls.ColumnDefinition g = new System.Windows.Controls.ColumnDefinition();
            b.ColumnDefinitions.Add(g);
        }

        for (int g = 0; g < c; g++)
        {
            System.Windows.Controls.RowDefinition w = new System.Windows.Controls.RowDefinition();
            b.RowDefinitions.Add(w);
        }

        return e;
    }

    public static System.Windows.Media.Imaging.BitmapImage LoadBitmap(string a)
    {
        try
        {
            System.Windows.Media.Imaging.BitmapImage b = new System.Windows.Media.Imaging.BitmapImage();
            b.BeginInit();
            // OnLoad together with IgnoreImageCache reads the file fully at EndInit and skips the
            // WPF cache, so a changed file on disk is read again.
            b.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            b.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
            b.UriSource = new System.Uri(a);
            // Decoding is capped at 600 pixels wide, with the height scaled to match, to keep
            // preview memory low.
            b.DecodePixelWidth = 600;
            b.EndInit();
            return b;
        }
        catch (System.Exception e)
        {
            AppHelper.LogError(typeof(UiHelper), "Problema no Resize_Image ao tentar carregar imagem", e);
            return null;
        }
    }

    /// <summary>
    /// When b is true, the suffix c is added before the extension of the button's image URI, unless
    /// it is already there. When b is false, c is removed wherever it appears.
    /// </summary>
    public static void SwapButtonImage(object a, bool b, string c)
    {
        try
        {
            System.Windows.Controls.Button d = a as System.Windows.Controls.Button;

            if (d != null)
            {
                System.Windows.Media.ImageBrush e = d.Background as System.Windows.Media.ImageBrush;

                if (e != null)
                {
                    string v = e.ImageSource.ToString();

                    if (!b)
                    {
                        v = v.Replace(c, string.Empty);
                    }
                    else if (!v.Contains(c))
                    {
                        // The suffix goes before the last dot, that of the extension.
                        v = v.Insert(v.LastIndexOf('.'), c);
                    }

                    d.Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new System.Uri(v)));
                    e = null;
                }
            }
        }
        catch (System.Exception f)
        {
            AppHelper.LogError(typeof(UiHelper), "Erro ao trocar a cor do botão", f);
        }
    }
}
