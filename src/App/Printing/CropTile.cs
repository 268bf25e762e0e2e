using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace App.Printing
{
    public sealed class CropTile : UserControl, ISelectableTile, IPreviewHost, IComponentConnector
    {
        public CropTile(bool isSelected, LayoutItem snapshotItem, ScanBatch batchItem, Window owner, int column, int row)
        {
            SetSelected(isSelected);
            SetSnapshotItem(snapshotItem);
            SetBatchItem(batchItem);
            SetOwnerWindow(owner);
            SetRow(row);
            SetColumn(column);
            SetRequestId(Guid.NewGuid());
            if (GetSnapshotItem() != null)
            {
                SetImageFile(GetSnapshotItem().GetPath());
                ImageUri = GetSnapshotItem().GetPrintJob().GetName();
            }
            if (GetBatchItem() != null)
            {
                SetImageFile(GetBatchItem().GetFilePath());
                ImageUri = GetBatchItem().GetServiceInfo().GetName();
            }
            if (ImageUri == null)
            {
                return;
            }
            InitializeComponent();
            DataContext = this;
            if (AppHelper.Session.Mode() == PrintMode.Lote)
            {
                viewButton.Visibility = Visibility.Hidden;
                editButton.Visibility = Visibility.Hidden;
                Grid.SetColumn(captionText, 0);
                Grid.SetColumnSpan(captionText, 2);
            }
            if (GetSnapshotItem() != null)
            {
                if (GetSnapshotItem().GetFillMode() == FillMode.Fit)
                {
                    CroppedImage = ApplyFitCrop(LoadThumbnail(GetImageFile()));
                }
                else
                {
                    CroppedImage = ApplyFillCrop(LoadThumbnail(GetImageFile()));
                }
            }
            SetCaption(ImageUri);
        }

        public CroppedBitmap CroppedImage
        {
            get
            {
                return croppedImage;
            }
            set
            {
                croppedImage = value;
            }
        }

        public bool IsTileSelected()
        {
            return isSelected;
        }

        public void SetSelected(bool value)
        {
            isSelected = value;
        }

        public string GetImageFile()
        {
            return imageFile;
        }

        internal void SetImageFile(string value)
        {
            imageFile = value;
        }

        public string ImageUri
        {
            get
            {
                return imageUri;
            }
            set
            {
                imageUri = value;
            }
        }

        public LayoutItem GetSnapshotItem()
        {
            return snapshotItem;
        }

        internal void SetSnapshotItem(LayoutItem value)
        {
            snapshotItem = value;
        }

        public ScanBatch GetBatchItem()
        {
            return batchItem;
        }

        internal void SetBatchItem(ScanBatch value)
        {
            batchItem = value;
        }

        public Window GetOwnerWindow()
        {
            return ownerWindow;
        }

        public void SetOwnerWindow(Window value)
        {
            ownerWindow = value;
        }

        private int GetRow()
        {
            return row;
        }

        private void SetRow(int value)
        {
            row = value;
        }

        private int GetColumn()
        {
            return column;
        }

        private void SetColumn(int value)
        {
            column = value;
        }

        private Guid GetRequestId()
        {
            return requestId;
        }

        private void SetRequestId(Guid value)
        {
            requestId = value;
        }

        public void OnGridMouseDown(object sender, RoutedEventArgs e)
        {
            ToggleSelection();
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            try
            {
                new ServiceSelectionWindow(this, AppHelper.Session.Mode(), StringResources.Get(-108805756))
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                AppHelper.LogError(StringResources.Get(-108797652), this, ex);
            }
        }

        private void OnIncrementClick(object sender, RoutedEventArgs e)
        {
            if (GetSnapshotItem() != null)
            {
                GetSnapshotItem().SetCopies(GetSnapshotItem().GetCopies() + 1);
                countLabel.Content = GetSnapshotItem().GetCopies();
                if (GetSnapshotItem().GetCopies() > 1)
                {
                    decrementRepeatButton.Visibility = Visibility.Visible;
                    decrementButton.Visibility = Visibility.Hidden;
                }
            }
            if (GetBatchItem() != null)
            {
                GetBatchItem().SetPageNumber(GetBatchItem().GetPageNumber() + 1);
                countLabel.Content = GetBatchItem().GetPageNumber();
                if (GetBatchItem().GetPageNumber() > 1)
                {
                    decrementRepeatButton.Visibility = Visibility.Visible;
                    decrementButton.Visibility = Visibility.Hidden;
                }
            }
        }

        private void OnDecrementClick(object sender, RoutedEventArgs e)
        {
            if (GetSnapshotItem() != null)
            {
                if (GetSnapshotItem().GetCopies() >= 1)
                {
                    GetSnapshotItem().SetCopies(GetSnapshotItem().GetCopies() - 1);
                }
                if (GetSnapshotItem().GetCopies() > 0)
                {
                    countLabel.Content = GetSnapshotItem().GetCopies();
                }
                else if (DialogService.ConfirmWithYesNo(GetOwnerWindow(), LocalizationManager.GetInstance().Translate(StringResources.Get(-108796310))))
                {
                    RemoveTile();
                }
                else
                {
                    GetSnapshotItem().SetCopies(GetSnapshotItem().GetCopies() + 1);
                }
                if (GetSnapshotItem().GetCopies() == 1)
                {
                    decrementRepeatButton.Visibility = Visibility.Hidden;
                    decrementButton.Visibility = Visibility.Visible;
                }
            }
            if (GetBatchItem() != null)
            {
                if (GetBatchItem().GetPageNumber() >= 1)
                {
                    GetBatchItem().SetPageNumber(GetBatchItem().GetPageNumber() - 1);
                }
                if (GetBatchItem().GetPageNumber() > 0)
                {
                    countLabel.Content = GetBatchItem().GetPageNumber();
                }
                else if (DialogService.ConfirmWithYesNo(GetOwnerWindow(), LocalizationManager.GetInstance().Translate(StringResources.Get(-108796413))))
                {
                    RemoveTile();
                }
                else
                {
                    GetBatchItem().SetPageNumber(GetBatchItem().GetPageNumber() + 1);
                }
                if (GetBatchItem().GetPageNumber() == 1)
                {
                    decrementRepeatButton.Visibility = Visibility.Hidden;
                    decrementButton.Visibility = Visibility.Visible;
                }
            }
        }

        private void LoadFilledImage()
        {
            CroppedImage = null;
            CroppedImage = ApplyFillCrop(LoadThumbnail(GetImageFile()));
        }

        private void LoadFittedImage()
        {
            CroppedImage = null;
            CroppedImage = ApplyFitCrop(LoadThumbnail(GetImageFile()));
            tileImage.Source = CroppedImage;
        }

        private void OnOpenViewerClick(object sender, RoutedEventArgs e)
        {
            PhotoGalleryWindow galleryWindow = (PhotoGalleryWindow)GetOwnerWindow();
            string path = galleryWindow.ToDisplayPath(GetImageFile());
            ImageViewerWindow viewerWindow = new ImageViewerWindow(GetOwnerWindow(), PrintMode.Instantanea, path, GetRequestId(), this);
            viewerWindow.SourceBitmap = ImageAdjuster.LoadBitmap(path);
            viewerWindow.Owner = Window.GetWindow(this);
            viewerWindow.LoadImage();
            viewerWindow.ShowDialog();
        }

        internal void ApplyImageRecord(PrintJob job)
        {
            try
            {
                GetSnapshotItem().SetPrintJob(job);
            }
            catch (Exception)
            {
                GetBatchItem().SetServiceInfo(job);
            }
            SetCaption(job.GetName());
        }

        public void RefreshImage()
        {
            if (GetSnapshotItem().GetFillMode() == FillMode.Fill)
            {
                LoadFilledImage();
                return;
            }
            LoadFittedImage();
        }

        public void ToggleSelection()
        {
            switch (AppHelper.Session.Mode())
            {
                case PrintMode.Instantanea:
                    {
                        PhotoGalleryWindow galleryWindow = (PhotoGalleryWindow)Window.GetWindow(this);
                        if (galleryWindow == null)
                        {
                            return;
                        }
                        galleryWindow.SetSelectedPath(GetImageFile());
                        galleryWindow.SetSelectedTile(this);
                        galleryWindow.ResetTileBorders();
                        SetSelected(!IsTileSelected());
                        if (IsTileSelected())
                        {
                            tileBorder.BorderBrush = AppHelper.SelectedBrush;
                            tileBorder.BorderThickness = new Thickness(3.0);
                        }
                        else
                        {
                            tileBorder.BorderBrush = AppHelper.DefaultBrush;
                            tileBorder.BorderThickness = new Thickness(2.0);
                        }
                        break;
                    }
                case PrintMode.Lote:
                    {
                        BatchWindow batchWindow = (BatchWindow)Window.GetWindow(this);
                        if (batchWindow != null)
                        {
                            batchWindow.SetSelectedPath(GetImageFile());
                            batchWindow.ResetTileBorders();
                            SetSelected(!IsTileSelected());
                            if (IsTileSelected())
                            {
                                tileBorder.BorderBrush = AppHelper.SelectedBrush;
                                tileBorder.BorderThickness = new Thickness(3.0);
                            }
                            else
                            {
                                tileBorder.BorderBrush = AppHelper.DefaultBrush;
                                tileBorder.BorderThickness = new Thickness(2.0);
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        internal void RemoveTile()
        {
            switch (AppHelper.Session.Mode())
            {
                case PrintMode.Instantanea:
                    ((PhotoGalleryWindow)GetOwnerWindow()).ShiftTilesFrom(((PhotoGalleryWindow)GetOwnerWindow()).tileGrid.Children.IndexOf(this));
                    ((PhotoGalleryWindow)GetOwnerWindow()).RemoveTile(this);
                    ((PhotoGalleryWindow)GetOwnerWindow()).NotifyFolderObservers(GetSnapshotItem().GetKey());
                    CroppedImage = null;
                    AppHelper.Session.UpdateResource(GetImageFile().Replace(StringResources.Get(-108804552), string.Empty), 0);
                    ((PhotoGalleryWindow)GetOwnerWindow()).statusLabel.Content = string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), AppHelper.Session.Resources().Count);
                    if (GetSnapshotItem().GetCopies() == 0)
                    {
                        ((PhotoGalleryWindow)GetOwnerWindow()).DisableReloadIfEmpty();
                        return;
                    }
                    break;
                case PrintMode.Lote:
                    ((BatchWindow)GetOwnerWindow()).ShiftTilesFrom(((BatchWindow)GetOwnerWindow()).tileGrid.Children.IndexOf(this));
                    ((BatchWindow)GetOwnerWindow()).RemoveTile(this);
                    CroppedImage = null;
                    AppHelper.Session.RemovePage(GetBatchItem());
                    ((BatchWindow)GetOwnerWindow()).statusLabel.Content = string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108797852)), AppHelper.Session.Pages().Count);
                    ((BatchWindow)GetOwnerWindow()).RefreshActions();
                    ((BatchWindow)GetOwnerWindow()).RefreshTotals();
                    break;
                default:
                    break;
            }
        }

        private BitmapImage LoadThumbnail(string path)
        {
            try
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.DecodePixelWidth = 200;
                image.UriSource = new Uri(path);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            return null;
        }

        private CroppedBitmap ApplyFitCrop(BitmapImage source)
        {
            System.Console.WriteLine(StringResources.Get(-108796385) + ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).GetCropArea() + StringResources.Get(-108796383));
            ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).SetFillMode(FillMode.Fit);
            ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).SetCropArea(ImageCropper.ComputeFitRegion(GetSnapshotItem().GetPrintJob().GetPaperSize(), GetSnapshotItem()));
            SetSnapshotItem((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]);
            System.Console.WriteLine(StringResources.Get(-108796367) + ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).GetCropArea());
            return ImageCropper.CropToPaper(GetSnapshotItem().GetPrintJob().GetPaperSize(), GetSnapshotItem(), source);
        }

        private CroppedBitmap ApplyFillCrop(BitmapImage source)
        {
            System.Console.WriteLine(StringResources.Get(-108796385) + ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).GetCropArea() + StringResources.Get(-108796383));
            ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).SetFillMode(FillMode.Fill);
            ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).SetCropArea(ImageCropper.ComputeCropRegion(GetSnapshotItem().GetPrintJob().GetPaperSize(), GetSnapshotItem()));
            SetSnapshotItem((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]);
            BitmapImage rendered = BitmapLoader.ToBitmapImage(ImageCropper.RenderToBitmap(GetSnapshotItem()));
            tileImage.Source = rendered;
            System.Console.WriteLine(StringResources.Get(-108796367) + ((LayoutItem)AppHelper.Session.Resources()[GetSnapshotItem().GetKey()]).GetCropArea());
            return ImageCropper.WholeImageCrop(rendered);
        }

        private void SetCaption(string text)
        {
            captionText.Text = text;
            int length = text.Length;
            if (length >= 30)
            {
                captionText.FontSize = 10.0;
                return;
            }
            if (length >= 25)
            {
                captionText.FontSize = 11.0;
                return;
            }
            if (length >= 20)
            {
                captionText.FontSize = 12.0;
                return;
            }
            if (length >= 15)
            {
                captionText.FontSize = 13.0;
                return;
            }
            if (length >= 10)
            {
                captionText.FontSize = 14.0;
                return;
            }
            if (length >= 5)
            {
                captionText.FontSize = 15.0;
            }
        }

        public override string ToString()
        {
            if (GetSnapshotItem() == null)
            {
                return GetBatchItem().ToString();
            }
            return GetSnapshotItem().ToString();
        }

        public void ShiftAfterRemoval(int removedIndex)
        {
            int index = (GetSnapshotItem() != null) ? ((PhotoGalleryWindow)GetOwnerWindow()).tileGrid.Children.IndexOf(this) : ((BatchWindow)GetOwnerWindow()).tileGrid.Children.IndexOf(this);
            int oldColumn = GetColumn();
            int oldRow = GetRow();
            System.Console.WriteLine(StringResources.Get(-108795967) + index.ToString() + StringResources.Get(-108795937) + removedIndex.ToString() + StringResources.Get(-108795933) + oldColumn.ToString() + StringResources.Get(-108795913) + oldRow.ToString());
            try
            {
                if (index >= removedIndex)
                {
                    SetColumn(GetColumn() - 1);
                    if (GetColumn() < 0)
                    {
                        SetColumn((GetSnapshotItem() != null) ? ((PhotoGalleryWindow)GetOwnerWindow()).tileGrid.ColumnDefinitions.Count : ((BatchWindow)GetOwnerWindow()).tileGrid.ColumnDefinitions.Count);
                        SetColumn(GetColumn() - 1);
                        SetRow(GetRow() - 1);
                    }
                    System.Console.WriteLine(string.Concat(new string[]
                    {
                        index.ToString(),
                        StringResources.Get(-108795933),
                        oldColumn.ToString(),
                        StringResources.Get(-108795909),
                        GetColumn().ToString(),
                        StringResources.Get(-108795913),
                        oldRow.ToString(),
                        StringResources.Get(-108795909),
                        GetRow().ToString()
                    }));
                    Grid.SetColumn(this, GetColumn());
                    Grid.SetRow(this, (GetRow() > 0) ? GetRow() : 0);
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogError(typeof(ItemCard), string.Concat(new string[]
                {
                    index.ToString(),
                    StringResources.Get(-108795933),
                    oldColumn.ToString(),
                    StringResources.Get(-108795909),
                    GetColumn().ToString(),
                    StringResources.Get(-108795913),
                    oldRow.ToString(),
                    StringResources.Get(-108795909),
                    GetRow().ToString(),
                    StringResources.Get(-108799485)
                }), ex);
            }
        }

        public void UpdateImageForRequest(Guid id, string path)
        {
            if (id == GetRequestId())
            {
                SetImageFile(path);
                CroppedImage = null;
                if (GetSnapshotItem().GetFillMode() == FillMode.Fit)
                {
                    CroppedImage = ApplyFitCrop(LoadThumbnail(GetImageFile()));
                }
                else
                {
                    CroppedImage = ApplyFillCrop(LoadThumbnail(GetImageFile()));
                }
                tileImage.Source = CroppedImage;
            }
        }

        public void SetPreviewVisible(bool visible)
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            Uri resourceLocator = new Uri(StringResources.Get(-108796018), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    tileBorder = (Border)target;
                    return;
                case 2:
                    ((Grid)target).MouseDown += new MouseButtonEventHandler(OnGridMouseDown);
                    return;
                case 3:
                    tileImage = (System.Windows.Controls.Image)target;
                    return;
                case 4:
                    captionText = (TextBlock)target;
                    return;
                case 5:
                    viewButton = (Button)target;
                    viewButton.Click += new RoutedEventHandler(OnOpenViewerClick);
                    return;
                case 6:
                    editButton = (Button)target;
                    editButton.Click += new RoutedEventHandler(OnEditClick);
                    return;
                case 7:
                    decrementButton = (Button)target;
                    decrementButton.Click += new RoutedEventHandler(OnDecrementClick);
                    return;
                case 8:
                    decrementRepeatButton = (System.Windows.Controls.Primitives.RepeatButton)target;
                    decrementRepeatButton.Click += new RoutedEventHandler(OnDecrementClick);
                    return;
                case 9:
                    countLabel = (System.Windows.Controls.Label)target;
                    return;
                case 10:
                    ((System.Windows.Controls.Primitives.RepeatButton)target).Click += new RoutedEventHandler(OnIncrementClick);
                    return;
                default:
                    contentLoaded = true;
                    return;
            }
        }

        private CroppedBitmap croppedImage;

        private bool isSelected;

        private string imageFile;

        private string imageUri;

        private LayoutItem snapshotItem;

        private ScanBatch batchItem;

        private Window ownerWindow;

        private int row;

        private int column;

        private Guid requestId;

        internal Border tileBorder;

        internal System.Windows.Controls.Image tileImage;

        internal TextBlock captionText;

        internal Button viewButton;

        internal Button editButton;

        internal Button decrementButton;

        internal System.Windows.Controls.Primitives.RepeatButton decrementRepeatButton;

        internal System.Windows.Controls.Label countLabel;

        private bool contentLoaded;
    }
}
