/*
 * Clickable tile that launches its Url and briefly flashes. A mouse press with a non-empty Url
 * starts a worker thread for the flash and calls Process.Start on the Url straight away, so the
 * launch does not wait for the animation. The worker queues two colour changes on the UI
 * dispatcher 100 ms apart. The first sets the selected brush with a white title, and the second
 * sets a white background with a default-brush title.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Printing
{
#pragma warning disable
    /// <summary>
    /// Lógica de interacción para LinkTile.xaml
    /// </summary>
    public partial class LinkTile : UserControl
    {
        /// <summary>
        /// Signature matches ApplyColors, so the worker thread can hand it to
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void TileColorUpdater(Border control, System.Windows.Media.Brush newColor, Label title, System.Windows.Media.Brush newColorTitulo);
        private string url;
        public string Url() { return url; }
        public void Url(string value) { url = value; }
        public string TITULO { get; set; }
        public string Subtitle { get; set; }
        public string IMG { get; set; }

        private void OnTileMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both null and empty Url skip the flash and the launch.
            if (Url() != null && Url() != string.Empty)
            {
                Thread thread = new Thread(AnimateClick);
                thread.Start();
                Process.Start(Url());
            }
        }

        private void AnimateClick()
        {
            FlashTile(TileBorder, TileLabel);
        }

        /// <summary>
        /// Runs on the worker thread, which it marks as background so a pending flash cannot keep
        /// the process alive. It never touches the controls directly, because they belong to the UI
        /// thread.
        /// </summary>
        private void FlashTile(Border control, Label title)
        {
            /* Boton Pulsado */
            Thread.CurrentThread.IsBackground = true;
            this.Dispatcher.BeginInvoke(new TileColorUpdater(ApplyColors), new object[] { control, AppHelper.SelectedBrush, title, System.Windows.Media.Brushes.White });
            // This sleep sets the flash length and blocks only the worker. BeginInvoke does not
            // wait, so both colour changes run later on the UI thread in queue order.
            System.Threading.Thread.Sleep(100);
            /* Boton Suelto */
            this.Dispatcher.BeginInvoke(new TileColorUpdater(ApplyColors), new object[] { control, System.Windows.Media.Brushes.White, title, AppHelper.DefaultBrush });
        }
        private void ApplyColors(Border control, System.Windows.Media.Brush newColor, Label title, System.Windows.Media.Brush newColorTitulo)
        {
            control.Background = newColor;
            title.Foreground = newColorTitulo;
        }

        public LinkTile()
        {
            InitializeComponent();
            // Bound once loaded, so the values set after construction reach the bindings.
            this.Loaded += (sender, e) => this.DataContext = this;
        }
    }
#pragma warning restore
}
