using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace App.Printing
{
    /// <summary>
    /// Photo editor for one image: brightness, contrast, saturation and red/green/blue scales,
    /// sepia or greyscale, blur or sharpen, and quarter turns. Saving writes the edited copy and
    /// tells the window that opened the editor its new path.
    /// </summary>
    public sealed partial class ImageViewerWindow : Window
    {
        private readonly string imagePath;
        private readonly Guid requestId;
        private readonly IPreviewHost host;
        private readonly PhotoGalleryWindow galleryWindow;
        private readonly ImageAdjuster adjuster = new ImageAdjuster();
        // Clockwise quarter turns, 0 to 3.
        private int quarterTurns;

        /// <summary>
        /// Both callers open the editor from the gallery in Instantanea mode, so the owner is a
        /// PhotoGalleryWindow. The edits are always computed from the file at imagePath.
        /// </summary>
        public ImageViewerWindow(Window owner, PrintMode mode, string imagePath, Guid requestId, IPreviewHost host)
        {
            this.imagePath = imagePath;
            this.requestId = requestId;
            this.host = host;
            galleryWindow = (PhotoGalleryWindow)owner;
            InitializeComponent();
            host.SetPreviewVisible(true);
        }

        /// <summary>
        /// The bitmap shown; after each edit it is replaced by the edited bitmap, which is the one
        /// saved.
        /// </summary>
        public System.Drawing.Bitmap SourceBitmap { get; set; }

        public void UpdateImageSource()
        {
            previewImage.Source = BitmapLoader.ToBitmapImage(SourceBitmap);
        }

        public void LoadImage() => UpdateImageSource();

        private void ApplyEdits()
        {
            // ImageAdjuster turns the stored values into matrix factors when it applies them, so
            // the raw slider values are set again before every apply. Its order is red, blue, green.
            adjuster.SetAdjustments((float)redSlider.Value, (float)blueSlider.Value, (float)greenSlider.Value, (float)brightnessSlider.Value, (float)contrastSlider.Value, (float)saturationSlider.Value, sepiaCheckBox.IsChecked == true, grayscaleCheckBox.IsChecked == true);
            // Negative strength blurs, positive sharpens, 0 leaves the bitmap as it is.
            System.Drawing.Bitmap edited = adjuster.ApplyBlurOrSharpen(adjuster.ApplyAdjustments(imagePath), (float)sharpenSlider.Value);
            switch (quarterTurns)
            {
                case 1:
                    edited.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                    break;
                case 2:
                    edited.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                    break;
                case 3:
                    edited.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                    break;
            }
            SourceBitmap.Dispose();
            SourceBitmap = edited;
            UpdateImageSource();
        }

        private void Adjustment_Changed(object sender, RoutedEventArgs e)
        {
            // While a slider thumb is dragged the image is redrawn only once, when the drag ends.
            if (e is RoutedPropertyChangedEventArgs<double> && Mouse.Captured is Thumb)
            {
                return;
            }
            ApplyEdits();
        }

        private void RotateLeft_Click(object sender, RoutedEventArgs e)
        {
            quarterTurns = (quarterTurns + 3) % 4;
            ApplyEdits();
        }

        private void RotateRight_Click(object sender, RoutedEventArgs e)
        {
            quarterTurns = (quarterTurns + 1) % 4;
            ApplyEdits();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // The edited copy goes to the session's processed folder under the original file name,
            // the place where ImageCropper.RenderToBitmap writes worked images and where
            // PresentationSession.LocateFile looks for them. With no crop area and no margin the
            // whole bitmap is written at its own resolution; it is already rotated, so the angle
            // is 0. CropAndSave disposes the bitmap once written; when it fails, the window stays open
            // with the edit.
            string dest = AppHelper.Session.ProcessedFolder() + System.IO.Path.GetFileName(imagePath);
            if (ImageExporter.CropAndSave(dest, SourceBitmap, null, new Point(0, 0), 1.0, 0.0, false, SourceBitmap.HorizontalResolution, null) == null)
                return;
            SourceBitmap = null;
            // The session's item now points at the edited copy, so printing, folder copies and
            // the layout file read the edit.
            AppHelper.Session.FindResource(imagePath).SetPath(dest);
            galleryWindow.NotifyTileUpdated(requestId, dest);
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            SourceBitmap?.Dispose();
            host.SetPreviewVisible(false);
            base.OnClosed(e);
        }
    }
}
