/*
 * Shows the photos of one folder as thumbnails in thumbnailGrid and the photos of the current
 * session as CropTile tiles in tileGrid. Both grids are built on worker threads that post every
 * control change back to the UI thread through the Dispatcher. The constructor starts a fresh
 * session, loads the saved folder and lays out tiles from the session's resources; reload, delete
 * and folder changes rebuild the matching grid the same way. AddPhoto queues new photos in
 * imageList, and one worker at a time appends them to the next free cells. Placed tiles are kept
 * in tileObservers for shift and update broadcasts, and keys of removed tiles are sent to
 * folderObservers.
 */
using IXRIVEX.Auxiliar.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para PhotoGalleryWindow.xaml
    /// </summary>
    public sealed partial class PhotoGalleryWindow : Window, IPreviewHost
    {
        /// <summary>
        /// Folder whose thumbnails are shown; written only by SetFolderPath, read by the loader
        /// thread and used as the folder dialog's starting folder.
        /// </summary>
        private string savedPath;
        /// <summary>
        /// Set by AddPhoto when it starts a worker and cleared by the worker once imageList is
        /// empty, both under the lock on imageList, so while a worker is draining imageList no
        /// second worker is started and no queued photo is left behind.
        /// </summary>
        private bool anyThreadFilling = false;
        /// <summary>
        /// Key of the photo to open in the viewer, turned into a file path by ToDisplayPath; it is
        /// only written through SetSelectedPath.
        /// </summary>
        private string selectedImagePath;
        private Label countLabel;
        private CropTile selectedTile;
        private double windowHeight;
        private double windowWidth;
        private double scrollHeight;
        /// <summary>
        /// Pane widths are kept as strings with a "px" suffix, as the constructor builds them.
        /// </summary>
        private string leftPaneWidth;
        private string centerPaneWidth;
        private string rightPaneWidth;
        /// <summary>
        /// Handlers raised by the _displayBorder and _loadBorder setters, registered through
        /// AddPropertyChanged and RemovePropertyChanged rather than through a public event.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        private Visibility displayBorderVisibility;
        private Visibility loadBorderVisibility;
        /// <summary>
        /// Flipped by every SetVisibilities call, so the two borders swap only if calls come in
        /// pairs; LoadFolderThumbnails makes one call before loading and one after, also when loading
        /// throws.
        /// </summary>
        public bool isAlternate;
        /// <summary>
        /// Removed from folderObservers and cleared after the next NotifyFolderObservers broadcast,
        /// so it receives exactly one OnTileRemoved call.
        /// </summary>
        public SelectableItemControl pendingTile;

        /// <summary>
        /// Photos queued by AddPhoto and drained by AppendPendingPhotos on a worker thread; added
        /// and removed under a lock on the list.
        /// </summary>
        List<LayoutItem> imageList = new List<LayoutItem>();

        LocalBBDDConnection localBBDD = new LocalBBDDConnection();

        /// <summary>
        /// Every CropTile placed by AddTile is added here and taken out by RemoveTile;
        /// ShiftTilesFrom and NotifyTileUpdated broadcast to each entry.
        /// </summary>
        public List<ISelectableTile> tileObservers = new List<ISelectableTile>();
        /// <summary>
        /// Receivers of OnTileRemoved, called with the key of each tile removed through
        /// NotifyFolderObservers.
        /// </summary>
        public List<IMessageSink> folderObservers = new List<IMessageSink>();

        public PhotoGalleryWindow(MainWindow home)
        {
            this.home = home;
            // Each gallery window starts with a new session in Instantanea mode, and the rest of
            // this class reads it back through AppHelper.Session.
            AppHelper.Session = new PresentationSession(PrintMode.Instantanea);

            // Sizes are fractions of the stored window size: with a width of 1000 the panes become
            // "300px", "20px" and "680px", and a height of 800 gives a scroll height of 560.
            Scroll_Height = GetWindowHeight() * 0.7;
            SetLeftPaneWidth((GetWindowWidth() * 0.30) + "px");
            SetCenterPaneWidth((GetWindowWidth() * 0.02) + "px");
            SetRightPaneWidth((GetWindowWidth() * 0.68) + "px");

            InitializeComponent();

            // Bindings in the XAML resolve against this window's own properties, such as
            // _displayBorder and _loadBorder.
            this.DataContext = this;
            // Starts the thumbnail loader thread for the saved folder, or for the fallback folder
            // chosen by SetFolderPath.
            LoadSavedFolder();
            // Lays out the empty tile grid; AddPhoto places each picked photo in its columns.
            StartLayoutThread();
            GetWindow(this).Title = StringResources.Get(-108793792) + MainWindow.FullVersion + StringResources.Get(-108790640) + LocalizationManager.GetInstance().Translate(StringResources.Get(-108794199));
            // The count slot of the status text is filled with an empty string until the layout
            // thread reports the number of photos.
            SetLabelContentValue(statusLabel, string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), string.Empty));
            // Work that the layout thread posts to the Dispatcher cannot run before this
            // constructor returns, so this check sees tileGrid before any tile is added.
            DisableReloadIfEmpty();
            AppHelper.LogInfo(StringResources.Get(-108794285), this);
        }

        public string GetSelectedPath()
        {
            return selectedImagePath;
        }

        public void SetSelectedPath(string path)
        {
            selectedImagePath = path;
        }

        public Label GetCountLabel()
        {
            return countLabel;
        }

        public void SetCountLabel(Label label)
        {
            countLabel = label;
        }

        public CropTile GetSelectedTile()
        {
            return selectedTile;
        }

        public void SetSelectedTile(CropTile tile)
        {
            selectedTile = tile;
        }

        public double GetWindowHeight()
        {
            return windowHeight;
        }

        public void SetWindowHeight(double height)
        {
            windowHeight = height;
        }

        public double GetWindowWidth()
        {
            return windowWidth;
        }

        public void SetWindowWidth(double width)
        {
            windowWidth = width;
        }

        public double Scroll_Height { get => scrollHeight; set => scrollHeight = value; }

        public string GetLeftPaneWidth()
        {
            return leftPaneWidth;
        }

        public void SetLeftPaneWidth(string width)
        {
            leftPaneWidth = width;
        }

        public string GetCenterPaneWidth()
        {
            return centerPaneWidth;
        }

        public void SetCenterPaneWidth(string width)
        {
            centerPaneWidth = width;
        }

        public string GetRightPaneWidth()
        {
            return rightPaneWidth;
        }

        public void SetRightPaneWidth(string width)
        {
            rightPaneWidth = width;
        }

        public void AddPropertyChanged(PropertyChangedEventHandler handler)
        {
            propertyChanged += handler;
        }

        public void RemovePropertyChanged(PropertyChangedEventHandler handler)
        {
            propertyChanged -= handler;
        }

        /// <summary>
        /// Each assignment raises propertyChanged with the resource name, even when the value does
        /// not change.
        /// </summary>
        public Visibility _displayBorder
        {
            get => displayBorderVisibility;
            set
            {
                displayBorderVisibility = value;

                // With no handler registered the delegate is null, and calling it would throw
                // NullReferenceException.
                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(-108794365)));
                }

            }
        }
        public Visibility _loadBorder
        {
            get => loadBorderVisibility;
            set
            {
                loadBorderVisibility = value;

                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(StringResources.Get(-108794337)));
                }

            }
        }

        #region TopBar Events
        private MainWindow home;
        /// <summary>
        /// Opens the Windows Forms folder dialog at the current folder and, on OK with a non-empty
        /// path, switches the thumbnails to the chosen folder; the log entry is written whether or
        /// not the folder changed.
        /// </summary>
        private void selectFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            folderDlg.SelectedPath = savedPath;
            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();
            var selectedPath = folderDlg.SelectedPath;
            // A cancelled dialog, or an empty path, leaves the current folder as it is.
            if (result == System.Windows.Forms.DialogResult.OK && selectedPath != string.Empty)
            {
                SetFolderPath(selectedPath);
            }
            AppHelper.LogInfo(StringResources.Get(-108794324), this);
        }

        /// <summary>
        /// Any exception while resolving the path, loading the bitmap or building and showing the
        /// viewer is logged and answered with numbered dialog 13, so it does not leave the click
        /// handler.
        /// </summary>
        private void viewButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string currentImage = ToDisplayPath(GetSelectedPath());

                ImageViewerWindow editPicture = new ImageViewerWindow(this, PrintMode.Instantanea, currentImage, Guid.Empty, this)
                {
                    SourceBitmap = ImageAdjuster.LoadBitmap(currentImage),
                    Owner = GetWindow(this)
                };
                // ShowDialog blocks until the viewer closes, so the image must be set before it,
                // and the log entry after it is written only once the viewer is closed.
                editPicture.UpdateImageSource();
                editPicture.ShowDialog();
                AppHelper.LogInfo(StringResources.Get(-108793897), this);
            }
            catch (Exception ex)
            {
                AppHelper.LogError(StringResources.Get(-108793971), this, ex);
                DialogService.ShowNumberedDialog(13);
            }
        }
        #endregion

        /// <summary>
        /// Looks the key up in the session, swaps RelativeMarker for RootMarker in the item's path,
        /// and where the path holds a resource prefix directly followed by the item's key, keeps
        /// the key alone; a path without that sequence comes back with only the marker swapped.
        /// </summary>
        public string ToDisplayPath(string key)
        {
            LayoutItem item = AppHelper.Session.FindResource(key);
            string path = item.GetPath().Replace(PresentationSession.RelativeMarker, PresentationSession.RootMarker);
            if (path.Contains(StringResources.Get(-108799141) + item.GetKey()))
            {
                path = path.Replace(StringResources.Get(-108799141) + item.GetKey(), item.GetKey());
            }
            return path;
        }

        private void LoadSavedFolder()
        {
            string folder = AppSettings.GetInstance().GetValue(StringResources.Get(-108799742));
            // A missing or empty saved value falls back to the default folder constant.
            folder = folder != null && folder != string.Empty ? folder : LocalBBDDConnection.VALUE_DEFAULT_FOLDER_PATH;
            SetFolderPath(folder);
        }

        #region UI update events
        /// <summary>
        /// A folder that does not exist is answered with numbered dialog 32 and replaced by the
        /// user's Pictures folder; either way a new loader thread is started, also when the folder
        /// did not change.
        /// </summary>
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

            Thread thread = new Thread(new ThreadStart(LoadFolderThumbnails));
            thread.Start();
        }

        /// <summary>
        /// Runs on its own thread: decodes each JPEG into a small frozen bitmap, builds one
        /// thumbnail control per file on the UI thread and places all of them in one dispatched
        /// call at the end. The two SetVisibilities calls bracket the work; with isAlternate false
        /// the first hides firstBorder and shows secondBorder, and the last reverses it.
        /// </summary>
        private void LoadFolderThumbnails()
        {
            // A background thread does not keep the process running after the window closes.
            Thread.CurrentThread.IsBackground = true;
            Dispatcher.BeginInvoke(new ToggleBordersDelegate(SetVisibilities), secondBorder, firstBorder);
            ShowFolderStatus(savedPath);
            Thread.Sleep(500);
            try {
                // Enumeration is lazy, so a folder that vanishes or cannot be read fails inside
                // the loop and lands in the catch. The Where clause keeps only names ending in
                // .jpg or .jpeg, compared without case.
                IEnumerable<string> files = Directory.EnumerateFiles(savedPath, "*.jpg", System.IO.SearchOption.TopDirectoryOnly).Where(file => file.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) ||file.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase));
                // Files fill the grid row by row: with 4 columns the sixth file (index 5) lands in
                // row 1, column 1.
                int columns = NumericDefaults.ThumbnailColumns;
                int column = 0;
                int row = 0;
                List<SelectableItemControl> thumbnails = new List<SelectableItemControl>();
                foreach (var file in files)
                {
                    // OnLoad reads the whole file during EndInit, so the file is not kept open,
                    // and DecodePixelWidth decodes at 200 pixels wide to keep memory small.
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // IgnoreImageCache makes WPF read the file again instead of reusing a bitmap
                    // cached for the same URI, so a file changed on disk shows its new content.
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;//Pay attention to this property. It is important.
                    image.DecodePixelWidth = 200;
                    image.UriSource = new Uri(file);
                    image.EndInit();
                    // Freezing makes the bitmap usable from the UI thread although it was created
                    // on this worker; an unfrozen one would throw when the UI thread touches it.
                    image.Freeze();

                    // Invoke is synchronous, so BuildThumbnail runs on the UI thread, where the
                    // control must be created, and reads row and column before this loop advances
                    // them; the lambda captures the variables, not their values, so a queued call
                    // would see later cells.
                    Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => BuildThumbnail(file, image, row, column, thumbnails)));
                    column++;
                    if (column == columns)
                    {
                        column = 0;
                        row++;
                    }
                }
                // If anything above throws, this call is skipped and the grid keeps the thumbnails
                // of the previous folder.
                Dispatcher.BeginInvoke(new AddTilesDelegate(SetPicturesInGrid), thumbnailGrid, thumbnails);
            }
            catch (Exception ex)
            {
                AppHelper.LogError(StringResources.Get(-108794041), this, ex);
            }
            // Runs also after an exception, so the loading border never stays up.
            Dispatcher.BeginInvoke(new ToggleBordersDelegate(SetVisibilities), secondBorder, firstBorder);
        }

        /// <summary>
        /// Builds the thumbnail for one file in its cell; the list is placed in the grid later by
        /// SetPicturesInGrid.
        /// </summary>
        private void BuildThumbnail(string file, BitmapImage image, int row, int column, List<SelectableItemControl> list)
        {
            // The thumbnail's item key is the full file path.
            SelectableItemControl picture = new SelectableItemControl(this, PrintMode.Instantanea)
            {
                Thumbnail = image
            };
            picture.SetItemKey(file);
            Grid.SetRow(picture, row);
            Grid.SetColumn(picture, column);
            list.Add(picture);
        }

        /// <summary>
        /// Rebuilds the grid from scratch: rows are list.Count / columns + 1 with at least 4, so 10
        /// files in 4 columns give 3 rows raised to 4, and 12 files give 4 rows, the last one
        /// empty.
        /// </summary>
        private void SetPicturesInGrid(Grid grid, List<SelectableItemControl> list)
        {
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();

            int columns = NumericDefaults.ThumbnailColumns;
            int rows = (list.Count() / columns) + 1;
            rows = rows < 4 ? 4 : rows;

            for (int i = 0; i < columns; i++)// Columns definitions (vertical lines)
            {
                ColumnDefinition column = new ColumnDefinition();
                grid.ColumnDefinitions.Add(column);
            }

            for (int i = 0; i < rows; i++)// Rows definitions (horizontal lines)
            {
                RowDefinition row = new RowDefinition();
                grid.RowDefinitions.Add(row);
            }

            foreach (UIElement element in list)
            {
                grid.Children.Add(element);
            }
        }

        /// <summary>
        /// Refresh the Label's text which indicates the number of images shown
        /// </summary>
        /// <param name="destinationLabel">Destination label (not a null label)</param>
        /// <param name="labelContent">Content to show</param>
        private void SetLabelContentValue(Label destinationLabel, string labelContent)
        {
            destinationLabel.Content = labelContent;
        }

        /// <summary>
        /// With isAlternate false shownBorder is hidden and destinationBorder shown; with it true
        /// the reverse. Callers pass the same pair both times, so a second call restores the first
        /// state.
        /// </summary>
        private void SetVisibilities(Border destinationBorder, Border shownBorder)
        {
            if (!isAlternate)
            {
                shownBorder.Visibility = Visibility.Hidden;
                destinationBorder.Visibility = Visibility.Visible;
            }
            else
            {
                destinationBorder.Visibility = Visibility.Hidden;
                shownBorder.Visibility = Visibility.Visible;
            }
            isAlternate = !isAlternate;
        }

        /// <summary>
        /// Callable from a worker thread; the title text is set later on the UI thread.
        /// </summary>
        private void ShowFolderStatus(string folder)
        {
            Dispatcher.BeginInvoke(new Action(() => ApplyFolderStatus(folder)));
        }

        private void ApplyFolderStatus(string folder)
        {
            titleText.Text = folder;
        }

        /// <summary>
        /// Every child of thumbnailGrid is cast to SelectableItemControl, so the grid must hold
        /// nothing else; each is unselected and gets the default one-pixel border.
        /// </summary>
        internal void ResetTileBorders()
        {
            foreach (SelectableItemControl thumbnail in thumbnailGrid.Children)
            {
                thumbnail.SetSelected(false);
                thumbnail.borderFrame.BorderBrush = AppHelper.DefaultBrush;
                thumbnail.borderFrame.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Returns the first tile whose image source, with a resource prefix removed from its URI
        /// text, equals id, or null when none does; every child of tileGrid is cast to CropTile.
        /// </summary>
        public CropTile FindTile(string id)
        {
            foreach (CropTile tile in tileGrid.Children)
            {
                if (tile.tileImage.Source.ToString().Replace(StringResources.Get(-108804552), string.Empty) == id)
                {
                    return tile;
                }
            }
            return null;
        }

        /// <summary>
        /// After a yes, every tile is removed and its key sent to folderObservers, thumbnail
        /// selections are reset, the session's resources are cleared and the grid is rebuilt on a
        /// worker.
        /// </summary>
        private void reloadButton_Click(object sender, RoutedEventArgs e)
        {
            if (DialogService.ConfirmWithYesNo(GetWindow(this), LocalizationManager.GetInstance().Translate(StringResources.Get(-108794008))))
            {
                // The count shown afterwards uses tileGrid.Children.
                RefreshTiles();
                DisableReloadIfEmpty();
                AppHelper.Session.ClearResources();
                statusLabel.Content = string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), tileGrid.Children.Count);
            }
        }

        /// <summary>
        /// Clears tiles and thumbnail selection on the UI thread, then rebuilds tileGrid from the
        /// session's resources on a worker thread.
        /// </summary>
        public void RefreshTiles()
        {
            ClearTiles(tileGrid.Children);
            ResetTileBorders();
            StartLayoutThread();
        }

        /// <summary>
        /// Removes tiles one at a time by recursing on the first child: each pass sends the tile's
        /// key to NotifyRemovedKey and calls RemoveTile, which must take the tile out of children
        /// or the recursion never ends. It stops at the first child that is not a CropTile, and on
        /// an empty collection reading children[0] throws and the exception is logged.
        /// </summary>
        private void ClearTiles(UIElementCollection children)
        {
            try
            {
                UIElement firstChild = children[0];
                if (typeof(CropTile).Equals(firstChild.GetType()))
                {
                    NotifyRemovedKey(((CropTile)firstChild).GetSnapshotItem().GetKey());
                    ((CropTile)firstChild).RemoveTile();
                    if (children.Count > 0)
                    {
                        ClearTiles(children);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogError(this, StringResources.Get(-108794109), ex);
            }
        }

        /// <summary>
        /// Every call starts another worker; nothing waits for one already running.
        /// </summary>
        public void StartLayoutThread()
        {
            new Thread(new ThreadStart(() => FillTileGrid(tileGrid))).Start();
        }

        /// <summary>
        /// Runs on a worker: reads the session's resources, then posts, in order, a spinner toggle,
        /// grid clearing, column and row definitions, one AddTile per resource, the status text and
        /// a second spinner toggle. The Dispatcher runs calls posted at the same priority in the
        /// order they were posted, so the grid is cleared before anything is added.
        /// </summary>
        private void FillTileGrid(Grid grid)
        {
            try
            {
                Thread.CurrentThread.IsBackground = true;
                Dispatcher.BeginInvoke(new SetSpinnerDelegate(ToggleSpinner), loadingPanel);
                // Tiles are placed in the order Hashtable.Values yields them, which follows
                // hashing, not the order photos were stored.
                Hashtable resources = AppHelper.Session.Resources();
                Dispatcher.BeginInvoke(new ClearGridDelegate(ClearGrid), grid);
                int columns = NumericDefaults.GalleryTileColumns;
                int minRows = 4;
                // A column setting of -1 sizes the grid from the count: 10 resources give 10 / 4 +
                // 1 = 3 columns and then 10 / 3 + 1 = 4 rows.
                if (columns == -1)
                {
                    columns = resources.Count / minRows + 1;
                }
                // With a fixed 5 columns, 12 resources give 12 / 5 + 1 = 3 rows, raised to the
                // minimum of 4.
                int rows = resources.Count / columns + 1;
                rows = rows < minRows ? minRows : rows;
                for (int i = 0; i < columns; i++)
                {
                    Dispatcher.BeginInvoke(new AddDefinitionDelegate(AddDefinition), grid, ListOrientation.Column);
                }
                Thread.Sleep(1000);
                for (int i = 0; i < rows; i++)
                {
                    Dispatcher.BeginInvoke(new AddDefinitionDelegate(AddDefinition), grid, ListOrientation.Row);
                }
                int column = 0;
                int row = 0;
                // Index starts at -1 so the first tile gets 0; the last gets resources.Count - 1,
                // so index never equals count for tiles placed here.
                int index = -1;
                foreach (LayoutItem item in resources.Values)
                {
                    index++;
                    // BeginInvoke takes the argument values now, so each queued AddTile keeps the
                    // row and column of its own iteration.
                    Dispatcher.BeginInvoke(new AddTileDelegate(AddTile), grid, ViewMode.JobPicture, item, index, resources.Count, row, column);
                    column++;
                    if (column == columns)
                    {
                        column = 0;
                        row++;
                    }
                }
                Dispatcher.BeginInvoke(new SetLabelDelegate(SetLabelContentValue), statusLabel, string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), resources.Count));
                Dispatcher.BeginInvoke(new SetSpinnerDelegate(ToggleSpinner), loadingPanel);
            }
            catch (Exception ex)
            {
                AppHelper.LogError(StringResources.Get(-108794065), this, ex);
            }
        }

        /// <summary>
        /// Must run on the UI thread, since it reads tileGrid; it enables reload, queues the photo
        /// and starts a worker unless one is already draining the queue.
        /// </summary>
        public void AddPhoto(LayoutItem photo)
        {
            // The session gives null when storing fails, and for a photo picked again the item it
            // already holds, whose tile is already in the grid.
            if (photo == null || tileGrid.Children.OfType<CropTile>().Any(tile => tile.GetSnapshotItem() == photo))
            {
                return;
            }
            EnableReloadButton();
            lock (imageList)
            {
                imageList.Add(photo);
                // Row and column counts are taken on the UI thread so the worker does not read the
                // grid itself, and so is the number of photos already shown, the stored photos
                // that are not queued.
                int rows = tileGrid.RowDefinitions.Count;
                int columns = tileGrid.ColumnDefinitions.Count;
                // With 9 stored photos of which 1 is queued, shown is 8 and the worker places the
                // queued photo as the ninth.
                int shown = AppHelper.Session.Resources().Count - imageList.Count;
                if (!anyThreadFilling)
                {
                    anyThreadFilling = true;
                    Thread thread = new Thread(new ThreadStart(() => AppendPendingPhotos(tileGrid, rows, columns, shown)));
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Clears the flag when no photo is queued, under the same lock as AddPhoto, so a photo
        /// queued as the worker finishes starts a new worker.
        /// </summary>
        private bool AnyPendingPhotos()
        {
            lock (imageList)
            {
                anyThreadFilling = imageList.Count > 0;
                return anyThreadFilling;
            }
        }

        /// <summary>
        /// Each queued photo takes the cell after the one before it, counting on from the photos
        /// shown when the worker was started.
        /// </summary>
        private void AppendPendingPhotos(Grid grid, int rowCount, int columnCount, int shown)
        {
            Hashtable resources;
            int column, row;
            LayoutItem pending = null;
            try
            {
                Thread.CurrentThread.IsBackground = true;
                Dispatcher.BeginInvoke(new SetSpinnerDelegate(ToggleSpinner), loadingPanel);
                resources = AppHelper.Session.Resources();
                while (AnyPendingPhotos())
                {
                    // The photo stays in imageList until it has been posted, so AnyPendingPhotos
                    // keeps reporting it until the removal below.
                    pending = imageList.First();
                    // count is the photo's 1-based position in the grid: shown 8 makes this photo
                    // the ninth.
                    int count = ++shown;
                    int lastRow = rowCount;
                    // Cell of this photo, counting from 1: with 6 columns, the 7th photo goes to
                    // row 1, column 0.
                    row = count / columnCount;
                    // An exact multiple belongs to the row before: with 6 columns the 12th photo
                    // gives 12 / 6 = 2, lowered to row 1.
                    if (count % columnCount == 0)
                    {
                        row--;
                    }
                    // Photos advance one cell at a time, so at most one new row is needed per
                    // photo; rowCount tracks the rows added so the next check uses the new total.
                    if (row >= lastRow)
                    {
                        Dispatcher.BeginInvoke(new AddDefinitionDelegate(AddDefinition), grid, ListOrientation.Row);
                        rowCount++;
                    }
                    // The remainder gives the 1-based column: with 6 columns the 9th photo gives 9
                    // % 6 = 3, lowered to column 2.
                    column = count % columnCount;
                    if (column == 0)
                    {
                        // A full last row puts the item in the last column.
                        column = columnCount - 1;
                    }
                    else
                    {
                        column--;
                    }
                    // index and count are the same value here, so the first CropTile argument is
                    // true for every tile appended this way.
                    Dispatcher.BeginInvoke(new AddTileDelegate(AddTile), grid, ViewMode.JobPicture, pending, count, count, row, column);
                    Dispatcher.BeginInvoke(new SetLabelDelegate(SetLabelContentValue), statusLabel, string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), resources.Count));
                    lock (imageList)
                    {
                        imageList.Remove(pending);
                    }
                }
                // Second toggle hides the spinner shown at the start, once the queue is empty.
                Dispatcher.BeginInvoke(new SetSpinnerDelegate(ToggleSpinner), loadingPanel);
            }
            catch (Exception ex)
            {
                AppHelper.LogError(StringResources.Get(-108794065), this, ex);
                // Cleared here after an exception, so a failed worker does not block later
                // AddPhoto calls.
                anyThreadFilling = false;
            }
        }

        /// <summary>
        /// Anything not Hidden, including Collapsed, becomes Hidden, and Hidden becomes Visible, so
        /// calls must come in pairs to restore the panel.
        /// </summary>
        private void ToggleSpinner(EmptyPanel panel)
        {
            if (panel.Visibility == Visibility.Hidden)
            {
                panel.Visibility = Visibility.Visible;
                return;
            }
            panel.Visibility = Visibility.Hidden;
        }

        private void ClearGrid(Grid grid)
        {
            UiHelper.ClearGrid(grid);
        }

        /// <summary>
        /// Axis values other than Column and Row add nothing.
        /// </summary>
        private void AddDefinition(Grid grid, ListOrientation axis)
        {
            switch (axis)
            {
                case ListOrientation.Column:
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                    return;
                case ListOrientation.Row:
                    grid.RowDefinitions.Add(new RowDefinition());
                    return;
            }
        }

        /// <summary>
        /// A null item is skipped, and only ViewMode.JobPicture builds a tile; the item is given
        /// the tile's image control and the tile joins tileObservers.
        /// </summary>
        private void AddTile(Grid grid, ViewMode kind, LayoutItem item, int index, int count, int row, int column)
        {
            if (item == null)
            {
                return;
            }
            if (kind == ViewMode.JobPicture)
            {
                CropTile tile = new CropTile(index == count, item, null, this, column, row);
                item.SetImage(tile.tileImage);
                Grid.SetRow(tile, row);
                Grid.SetColumn(tile, column);
                tile.Margin = new Thickness(5);
                grid.Children.Add(tile);
                tileObservers.Add(tile);
            }
        }
        #endregion

        /// <summary>
        /// The removed key, if any, is sent to folderObservers, then the whole tile grid is rebuilt
        /// from the session on a worker, also when no tile was selected.
        /// </summary>
        private void deleteImage_Click(object sender, RoutedEventArgs e)
        {
            NotifyRemovedKey(RemoveSelectedTile());
            StartLayoutThread();
            statusLabel.Content = string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108794183)), AppHelper.Session.Resources().Count);
        }

        /// <summary>
        /// Removes the selected tile from the grid and returns its key; null when nothing is
        /// selected.
        /// </summary>
        private string RemoveSelectedTile()
        {
            // Only the first selected tile is removed; every child is cast to CropTile.
            foreach (CropTile tile in tileGrid.Children)
            {
                if (tile.IsTileSelected())
                {
                    string key = tile.GetSnapshotItem().GetKey();
                    tile.RemoveTile();
                    DisableReloadIfEmpty();
                    return key;
                }
            }
            AppHelper.LogInfo(StringResources.Get(-108797730), this);
            return null;
        }

        private void NotifyRemovedKey(string key)
        {
            if (key == null)
            {
                return;
            }
            NotifyFolderObservers(key);
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            ReturnToMenu();
        }

        /// <summary>
        /// The window is hidden before Close so that OnClosed finds it not visible and does not
        /// exit the application.
        /// </summary>
        public void ReturnToMenu()
        {
            AppHelper.EndSession();
            home.Show();
            GetWindow(this).Hide();
            GetWindow(this).Close();
        }

        private void exportImage_Click(object sender, RoutedEventArgs e)
        {
            if (AppHelper.Session.Resources().Count > 0)
            {
                DialogService.ShowDialogForMode(GetWindow(this), AppHelper.Session.Mode());
                AppHelper.LogInfo(StringResources.Get(-108797706), this);
                return;
            }
            DialogService.ShowNumberedDialog(26);
        }

        /// <summary>
        /// Only in Instantanea mode: enables reload and, from a short-lived thread, toggles
        /// thumbnailGrid on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            if (AppHelper.Session.Mode() == PrintMode.Instantanea)
            {
                EnableReloadButton();
                Thread thread = new Thread(new ThreadStart(() => ToggleVisibilityOnUiThread(this, thumbnailGrid)));
                thread.Start();
            }
        }

        private void ToggleVisibilityOnUiThread(PhotoGalleryWindow window, Grid imageGrid)
        {
            System.Action toggle = () => ToggleVisibility(imageGrid);
            this.Dispatcher.Invoke(toggle);
        }

        /// <summary>
        /// Toggles the thumbnail grid between shown and hidden, like ToggleSpinner.
        /// </summary>
        private void ToggleVisibility(Grid imageGrid)
        {
            if (imageGrid.Visibility == Visibility.Hidden)
            {
                imageGrid.Visibility = Visibility.Visible;
                return;
            }
            imageGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A close while the window is still visible, as from its title bar, ends the whole
        /// application; ReturnToMenu hides it first to avoid that.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (GetWindow(this).Visibility == Visibility.Visible)
            {
                AppHelper.ExitApplication();
            }
        }

        /// <summary>
        /// Takes the tile out of the grid and out of tileObservers, so later broadcasts no longer
        /// reach it.
        /// </summary>
        public void RemoveTile(CropTile tile)
        {
            tileGrid.Children.Remove(tile);
            tileObservers.Remove(tile);
        }

        /// <summary>
        /// Each tile receives the index of the removed tile.
        /// </summary>
        public void ShiftTilesFrom(int removedIndex)
        {
            if (tileObservers.Count > 0)
            {
                foreach (ISelectableTile observer in tileObservers)
                {
                    observer.ShiftAfterRemoval(removedIndex);
                }
            }
        }

        /// <summary>
        /// Each tile receives the request id and the new path.
        /// </summary>
        public void NotifyTileUpdated(Guid id, string path)
        {
            if (tileObservers.Count > 0)
            {
                foreach (ISelectableTile observer in tileObservers)
                {
                    observer.UpdateImageForRequest(id, path);
                }
            }
        }

        /// <summary>
        /// pendingTile is removed after the loop, since changing folderObservers during the foreach
        /// would throw InvalidOperationException; with no observers registered the broadcast is
        /// skipped and pendingTile stays set.
        /// </summary>
        public void NotifyFolderObservers(string key)
        {
            if (folderObservers.Count > 0)
            {
                foreach (IMessageSink observer in folderObservers)
                {
                    observer.OnTileRemoved(key);
                }
                if (pendingTile != null)
                {
                    folderObservers.Remove(pendingTile);
                    pendingTile = null;
                }
            }
        }

        /// <summary>
        /// Only disables; enabling is left to EnableReloadButton, called when photos are added or
        /// start is pressed.
        /// </summary>
        public void DisableReloadIfEmpty()
        {
            if (tileGrid.Children.Count == 0)
            {
                reloadButton.IsEnabled = false;
            }
        }

        public void EnableReloadButton()
        {
            reloadButton.IsEnabled = true;
        }

        public void SetPreviewVisible(bool visible)
        {
        }

        /// <summary>
        /// Dispatcher.BeginInvoke takes a Delegate plus arguments, so each posted method needs a
        /// concrete delegate type like these.
        /// </summary>
        private delegate void AddTileDelegate(Grid grid, ViewMode kind, LayoutItem item, int index, int count, int row, int column);
        private delegate void AddDefinitionDelegate(Grid grid, ListOrientation axis);
        private delegate void ClearGridDelegate(Grid grid);
        private delegate void SetSpinnerDelegate(EmptyPanel panel);
        private delegate void AddTilesDelegate(Grid grid, List<SelectableItemControl> tiles);
        private delegate void ToggleBordersDelegate(Border destinationBorder, Border shownBorder);
        private delegate void SetLabelDelegate(Label label, string content);
    }
}
