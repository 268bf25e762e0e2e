/*
 * A selectable photo tile that behaves according to its print mode. In instant mode it toggles the
 * photo in a PhotoGalleryWindow, and in batch mode it places the photo in a BatchWindow. Each
 * click flips the selected flag and routes to the mode's handler. The gallery later calls
 * OnTileRemoved on registered tiles to undo their highlight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
	/// <summary>
	/// Lógica de interacción para SelectableItemControl.xaml
	/// </summary>
	public sealed partial class SelectableItemControl : UserControl, IMessageSink
	{
		private BitmapImage thumbnail;

		private string itemKey;

		private bool selected;

		private PhotoGalleryWindow gallery;

		private BatchWindow batch;

		private PrintMode mode;

		public BitmapImage Thumbnail
		{
			get
			{
				return thumbnail;
			}
			set
			{
				thumbnail = value;
			}
		}

		public string GetItemKey()
		{
			return itemKey;
		}

		public void SetItemKey(string value)
		{
			itemKey = value;
		}

		public bool GetSelected()
		{
			return selected;
		}

		public void SetSelected(bool value)
		{
			selected = value;
		}

		private PhotoGalleryWindow GetGallery()
		{
			return gallery;
		}

		private void SetGallery(PhotoGalleryWindow value)
		{
			gallery = value;
		}

		private BatchWindow GetBatch()
		{
			return batch;
		}

		private void SetBatch(BatchWindow value)
		{
			batch = value;
		}

		private PrintMode GetMode()
		{
			return mode;
		}

		private void SetMode(PrintMode value)
		{
			mode = value;
		}

		/// <summary>
		/// The window must be a PhotoGalleryWindow for Instantanea or a BatchWindow for Lote, or
		/// the cast throws. In any other mode neither is stored.
		/// </summary>
		public SelectableItemControl(Window window, PrintMode mode)
		{
			SetMode(mode);
			switch (GetMode())
			{
			case PrintMode.Instantanea:
				SetGallery((PhotoGalleryWindow)window);
				break;
			case PrintMode.Lote:
				SetBatch((BatchWindow)window);
				break;
			}
			InitializeComponent();
			base.DataContext = this;
			SetSelected(false);
		}

		public void OnMouseDown(object sender, RoutedEventArgs e)
		{
			Toggle();
		}

		public void Toggle()
		{
			SetSelected(!GetSelected());
			switch (GetMode())
			{
			case PrintMode.Instantanea:
				SelectInGallery();
				break;
			case PrintMode.Lote:
				SelectInBatch();
				break;
			}
		}

		/// <summary>
		/// SetSelectedPath runs on both select and deselect. Only selecting adds the photo,
		/// highlights the border and registers the tile as an observer.
		/// </summary>
		private void SelectInGallery()
		{
			GetGallery().SetSelectedPath(GetItemKey());
			if (GetSelected())
			{
				// The item key is stripped of a stored marker before being used to look up the
				// session tile. A photo the session already holds keeps its item and copies; a new
				// one is added with one copy.
				string key = GetItemKey().Replace(StringResources.Get(-108804552), string.Empty);
				GetGallery().AddPhoto(AppHelper.Session.FindResource(key) ?? AppHelper.Session.UpdateResource(key, 1));
				borderFrame.BorderBrush = AppHelper.SelectedBrush;
				borderFrame.BorderThickness = new Thickness(3.0);
				// Registering as an observer lets the gallery call OnTileRemoved on this item
				// later.
				GetGallery().folderObservers.Add(this);
			}
		}

		/// <summary>
		/// Batch mode ignores the selected flag, so every click places the photo again. The batch
		/// is cleared first when it has no selection.
		/// </summary>
		private void SelectInBatch()
		{
			if (!GetBatch().HasSelection())
			{
				GetBatch().ClearSelection();
			}
			GetBatch().PlacePhoto(GetItemKey());
		}

		/// <summary>
		/// Matches when the item key contains the removed key as a substring. The border gets its
		/// default look back, the flag is flipped, and the gallery records this tile as its pending
		/// tile.
		/// </summary>
		public void OnTileRemoved(string key)
		{
			if (!GetItemKey().Contains(key))
			{
				return;
			}
			borderFrame.BorderThickness = new Thickness(2.0);
			borderFrame.BorderBrush = AppHelper.DefaultBrush;
			SetSelected(!GetSelected());
			if (GetGallery() != null)
			{
				GetGallery().pendingTile = this;
			}
		}
	}
}
