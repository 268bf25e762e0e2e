using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para BatchWindow.xaml: the Lote sibling of PhotoGalleryWindow. A page
    /// is started from a template card, its photo slots are filled from the folder thumbnails, and
    /// each saved page gets a CropTile that holds its copies.
    /// </summary>
    public sealed partial class BatchWindow : Window
    {
        private MainWindow home;
        /// <summary>
        /// Folder whose JPEGs fill the thumbnail pane; falls back to My Pictures like the gallery.
        /// </summary>
        private string savedPath;
        private ThumbnailItem selectedSlot;

        public BatchWindow(MainWindow home)
        {
            this.home = home;
            // A new session replaces any earlier one; its template is the default Lote service.
            AppHelper.Session = new PresentationSession(PrintMode.Lote);
            InitializeComponent();
            LoadTemplates();
            LoadSavedFolder();
            RefreshActions();
            RefreshTotals();
        }

        /// <summary>
        /// The path is the file of a page tile; the page saved there becomes the current page.
        /// </summary>
        public void SetSelectedPath(string path)
        {
            foreach (ScanBatch page in AppHelper.Session.Pages().Values)
            {
                if (page.GetFilePath() == path)
                {
                    AppHelper.Session.SelectPage(page.GetNumber());
                    RefreshActions();
                    RefreshTotals();
                    return;
                }
            }
        }

        /// <summary>
        /// One card per template of the session's service; clicking a card adds a page.
        /// </summary>
        private void LoadTemplates()
        {
            templatePanel.Children.Clear();
            foreach (PhotoPage template in AppHelper.Session.Template().GetBatchTemplates().Values)
            {
                templatePanel.Children.Add(new ImageCard(this, template) { Margin = new Thickness(5) });
            }
        }

        /// <summary>
        /// The session has already added the page and made it current.
        /// </summary>
        public void OnTemplateChosen(PhotoPage template)
        {
            RefreshActions();
            RefreshTotals();
        }

        public void OnSlotSelected(ThumbnailItem slot)
        {
            selectedSlot = slot;
        }

        public bool HasSelection()
        {
            return selectedSlot != null && selectedSlot.IsSelected();
        }

        public void ClearSelection()
        {
            foreach (ThumbnailItem slot in slotPanel.Children)
            {
                slot.SetSelectedState(false);
            }
            selectedSlot = null;
        }

        /// <summary>
        /// Puts the photo at path into a slot of the current page. Until the page has been filled
        /// once, ScanBatch fills the first free cell, so the first empty slot is used; after that
        /// the selected slot is replaced.
        /// </summary>
        public void PlacePhoto(string path)
        {
            ScanBatch page = AppHelper.Session.CurrentPage();
            if (page == null)
            {
                return;
            }
            ThumbnailItem slot = HasSelection() && page.GetIsFilled() ? selectedSlot : slotPanel.Children.OfType<ThumbnailItem>().FirstOrDefault(s => !s.HasImage());
            if (slot == null)
            {
                return;
            }
            // The session takes the resource path from the slot's image source.
            slot.ThumbnailImage.Source = UiHelper.LoadBitmap(path);
            slot.SetLabel(Path.GetFileName(path));
            AppHelper.Session.AttachResource(slot);
            ClearSelection();
        }

        /// <summary>
        /// Shows the slots of the current page and enables the buttons that need one.
        /// </summary>
        public void RefreshActions()
        {
            ScanBatch page = AppHelper.Session.CurrentPage();
            slotPanel.Children.Clear();
            selectedSlot = null;
            pageLabel.Content = page == null ? string.Empty : page.GetNumber() + " / " + AppHelper.Session.Pages().Count;
            if (page != null)
            {
                foreach (ProductSpec spec in page.GetDocument().GetPhotos())
                {
                    ThumbnailItem slot = new ThumbnailItem(this);
                    slot.SetIndex(spec.Index());
                    LayoutItem item = (LayoutItem)page.GetPages()[spec.Index()];
                    if (item != null)
                    {
                        slot.ThumbnailImage.Source = UiHelper.LoadBitmap(item.GetPath());
                        slot.SetLabel(item.GetName());
                    }
                    slot.Margin = new Thickness(5);
                    slotPanel.Children.Add(slot);
                }
            }
            previousButton.IsEnabled = page != null;
            nextButton.IsEnabled = page != null;
            serviceButton.IsEnabled = page != null;
            clearButton.IsEnabled = page != null;
            saveButton.IsEnabled = page != null;
        }

        /// <summary>
        /// Page count.
        /// </summary>
        public void RefreshTotals()
        {
            statusLabel.Content = string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108797852)), AppHelper.Session.Pages().Count);
        }

        private void previousButton_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Session.PreviousPage();
            RefreshActions();
        }

        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.Session.NextPage();
            RefreshActions();
        }

        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            if (HasSelection())
            {
                selectedSlot.ClearImage();
            }
        }

        /// <summary>
        /// The selection window changes the current page's service and calls ApplyPrintJob.
        /// </summary>
        private void serviceButton_Click(object sender, RoutedEventArgs e)
        {
            new ServiceSelectionWindow(null, PrintMode.Lote, StringResources.Get(-108801165))
            {
                Owner = this
            }.ShowDialog();
        }

        /// <summary>
        /// The session already holds the new service and page; the tile, the cards and the slots
        /// follow it.
        /// </summary>
        public void ApplyPrintJob(PrintJob job)
        {
            CropTile tile = FindTile(AppHelper.Session.CurrentPage());
            if (tile != null)
            {
                tile.ApplyImageRecord(job);
            }
            LoadTemplates();
            RefreshActions();
        }

        /// <summary>
        /// Renders the page to its file. The first save counts the page for printing and adds its
        /// tile; later saves refresh the tile's picture.
        /// </summary>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            ScanBatch page = AppHelper.Session.CurrentPage();
            page.SaveAll();
            CropTile tile = FindTile(page);
            if (!page.GetIsSaved())
            {
                AppHelper.Session.MarkPageModified();
                tile = AddTile(page);
            }
            tile.tileImage.Source = UiHelper.LoadBitmap(page.GetFilePath());
            RefreshTotals();
        }

        private CropTile FindTile(ScanBatch page)
        {
            foreach (CropTile tile in tileGrid.Children)
            {
                if (tile.GetBatchItem() == page)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// Tiles fill the grid row by row, the order ShiftTilesFrom assumes when a tile goes.
        /// </summary>
        private CropTile AddTile(ScanBatch page)
        {
            if (tileGrid.ColumnDefinitions.Count == 0)
            {
                for (int i = 0; i < NumericDefaults.BatchTileColumns; i++)
                {
                    tileGrid.ColumnDefinitions.Add(new ColumnDefinition());
                }
            }
            int index = tileGrid.Children.Count;
            int column = index % tileGrid.ColumnDefinitions.Count;
            int row = index / tileGrid.ColumnDefinitions.Count;
            while (tileGrid.RowDefinitions.Count <= row)
            {
                tileGrid.RowDefinitions.Add(new RowDefinition());
            }
            CropTile tile = new CropTile(false, null, page, this, column, row);
            Grid.SetRow(tile, row);
            Grid.SetColumn(tile, column);
            tile.Margin = new Thickness(5);
            tileGrid.Children.Add(tile);
            return tile;
        }

        internal void ResetTileBorders()
        {
            foreach (CropTile tile in tileGrid.Children)
            {
                tile.SetSelected(false);
                tile.tileBorder.BorderBrush = AppHelper.DefaultBrush;
                tile.tileBorder.BorderThickness = new Thickness(2);
            }
        }

        public void RemoveTile(CropTile tile)
        {
            tileGrid.Children.Remove(tile);
        }

        /// <summary>
        /// Moves every tile after the removed index one cell back.
        /// </summary>
        public void ShiftTilesFrom(int removedIndex)
        {
            foreach (ISelectableTile tile in tileGrid.Children)
            {
                tile.ShiftAfterRemoval(removedIndex);
            }
        }

        #region Folder
        private void selectFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            folderDlg.SelectedPath = savedPath;
            if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK && folderDlg.SelectedPath != string.Empty)
            {
                SetFolderPath(folderDlg.SelectedPath);
            }
        }

        private void LoadSavedFolder()
        {
            string folder = AppSettings.GetInstance().GetValue(StringResources.Get(-108799742));
            // An unset or empty setting falls back to the database default folder.
            folder = folder != null && folder != string.Empty ? folder : LocalBBDDConnection.VALUE_DEFAULT_FOLDER_PATH;
            SetFolderPath(folder);
        }

        private void SetFolderPath(string newPath)
        {
            if (Directory.Exists(newPath))
            {
                savedPath = newPath;
            }
            else
            {
                DialogService.ShowNumberedDialog(32);
                savedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
            titleText.Text = savedPath;
            photoPanel.Children.Clear();
            string folder = savedPath;
            new Thread(() => LoadFolder(folder)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Decodes the thumbnails on a worker thread; each frozen bitmap is handed to the UI thread.
        /// </summary>
        private void LoadFolder(string folder)
        {
            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(folder, "*.jpg", SearchOption.TopDirectoryOnly).Where(file => file.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase));
                foreach (string file in files)
                {
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    img.DecodePixelWidth = 200;
                    img.UriSource = new Uri(file);
                    img.EndInit();
                    img.Freeze();
                    Dispatcher.BeginInvoke(new Action(() => AddPhoto(file, img)));
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogError("Batch folder load failed: " + folder, this, ex);
            }
        }

        private void AddPhoto(string file, BitmapImage img)
        {
            SelectableItemControl picture = new SelectableItemControl(this, PrintMode.Lote)
            {
                Thumbnail = img
            };
            picture.SetItemKey(file);
            photoPanel.Children.Add(picture);
        }
        #endregion

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            ReturnToMenu();
        }

        /// <summary>
        /// The menu is shown before this window closes, so the application keeps an open window.
        /// </summary>
        public void ReturnToMenu()
        {
            AppHelper.EndSession();
            home.Show();
            Hide();
            Close();
        }

        /// <summary>
        /// Only saved pages are printed, so the print dialog needs at least one.
        /// </summary>
        private void exportImage_Click(object sender, RoutedEventArgs e)
        {
            if (AppHelper.Session.ActiveCount() > 0)
            {
                DialogService.ShowDialogForMode(this, PrintMode.Lote);
                return;
            }
            DialogService.ShowNumberedDialog(26);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Closing while still visible counts as closing the app; ReturnToMenu hides the window
            // first so only this window closes.
            if (Visibility == Visibility.Visible)
            {
                AppHelper.ExitApplication();
            }
        }
    }
}
