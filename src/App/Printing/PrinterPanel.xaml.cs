/*
 * Manages print services for installed printers. Saved services appear as cards in a grid, and the
 * chosen printer's paper sizes appear as a tick list. Creating services snapshots the printer, the
 * ticked papers and the grid size into a ServiceCreationContext, which runs on a new thread. That
 * thread saves one service per ticked paper and queues every grid change back to the UI thread
 * through the Dispatcher. serviceItems mirrors the cards so the Notify methods can broadcast
 * events to each one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
	/// <summary>
	/// Lógica de interacción para PrinterPanel.xaml
	/// </summary>
	public sealed partial class PrinterPanel : UserControl
	{
		/// <summary>
		/// Holds the cards added by LoadServices and AddServiceCell. The Notify methods broadcast
		/// to every entry, and RemoveServiceItem takes entries out together with their grid cells.
		/// </summary>
		public List<IServiceItem> serviceItems = new List<IServiceItem>();

		public PrinterPanel()
		{
			InitializeComponent();
			LoadPrinters();
			LoadServices();
			printerComboBox.SelectionChanged += OnPrinterChanged;
		}

		private void LoadServices()
		{
			UiHelper.ClearGrid(serviceGrid);
			serviceItems.Clear();
			Hashtable allServices = ServicesController.Controller.GetAllServices();
			if (allServices == null)
			{
				return;
			}
			// BuildGridDefinitions sizes the grid for the service count and returns how many
			// columns a row holds. Cards then fill the grid row by row: with 3 per row, the fifth
			// card lands at row 1, column 1.
			int columnsPerRow = UiHelper.BuildGridDefinitions(allServices.Count, serviceGrid, NumericDefaults.ServiceColumns, 2);
			int column = 0;
			int row = 0;
			foreach (PrintJob service in allServices.Values)
			{
				PrinterItemControl item = new PrinterItemControl(this, service, column, row);
				Grid.SetRow(item, row);
				Grid.SetColumn(item, column);
				item.Margin = new Thickness(10.0);
				serviceGrid.Children.Add(item);
				serviceItems.Add(item);
				column++;
				if (column == columnsPerRow)
				{
					column = 0;
					row++;
				}
			}
		}

		private void OnAddServiceClick(object sender, RoutedEventArgs e)
		{
			new PrintDialogWindow(this, DialogMode.Add, new PrintJob())
			{
				Owner = Window.GetWindow(this)
			}.ShowDialog();
		}

		public void Refresh()
		{
		}

		public void Reload()
		{
			LoadServices();
		}

		private void LoadPrinters()
		{
			foreach (PaperSizeInfo item in PaperCatalog.GetInstalledPrinters())
			{
				printerComboBox.Items.Add(item.GetPrinterName());
			}
		}

		/// <summary>
		/// Reads the paper sizes the selected printer reports through System.Drawing
		/// PrinterSettings and refills the tick list, so earlier ticks are lost. The event argument
		/// is never read, which lets OnServiceCreationStarted pass null.
		/// </summary>
		private void OnPrinterChanged(object sender, SelectionChangedEventArgs e)
		{
			PrinterSettings printerSettings = new PrinterSettings();
			printerSettings.PrinterName = printerComboBox.SelectedItem.ToString();
			paperSizeList.ClearItems();
			foreach (System.Drawing.Printing.PaperSize paperSize in printerSettings.PaperSizes)
			{
				paperSizeList.AddItem(paperSize.PaperName);
			}
		}

		/// <summary>
		/// A copy of the ticked papers, so the worker thread keeps its own list while the panel's
		/// list changes.
		/// </summary>
		private List<string> GetSelectedPaperNames()
		{
			return new List<string>(paperSizeList.CheckedItems);
		}

		/// <summary>
		/// Once the worker has its copy of the ticked papers, the paper list of the same printer is
		/// refilled unticked for the next run.
		/// </summary>
		private void OnServiceCreationStarted()
		{
			OnPrinterChanged(printerComboBox, null);
		}

		private void OnCreateServicesClick(object sender, RoutedEventArgs e)
		{
			// With no printer chosen there are no papers to create services for.
			if (printerComboBox.SelectedItem == null)
			{
				return;
			}
			// Everything the worker needs from the combo box and grid is read here on the UI
			// thread, since WPF controls throw when read from another thread.
			ServiceCreationContext context = new ServiceCreationContext();
			context.owner = this;
			context.settings = new PrinterSettings();
			context.settings.PrinterName = printerComboBox.SelectedItem.ToString();
			context.itemCount = serviceGrid.Children.Count;
			context.rowCount = serviceGrid.RowDefinitions.Count;
			context.columnCount = serviceGrid.ColumnDefinitions.Count;
			context.paperNames = GetSelectedPaperNames();
			Thread thread = new Thread(new ThreadStart(context.Run));
			thread.Start();
			AppHelper.LogInfo(StringResources.Get(-108795819), this);
			OnServiceCreationStarted();
		}

		/// <summary>
		/// Runs on the worker thread. For each of the printer's papers whose exact name is in the
		/// ticked list, it saves an instant printer service named from the printer, the paper and a
		/// timestamp. It then queues that service's card into the next free cell. Papers are
		/// visited in the printer's order, not in tick order.
		/// </summary>
		private void CreatePrinterServices(Grid grid, PrinterSettings printerSettings, List<string> paperNames, int itemCount, int rowCount, int columnCount)
		{
			try
			{
				Thread.CurrentThread.IsBackground = true;
				// ToggleOverlay flips between Hidden and Visible. This call pairs with the one
				// queued at the end of the loop or in the catch.
				Dispatcher.BeginInvoke(new ToggleBusyHandler(ToggleOverlay), new object[1] { busyOverlay });
				int createdCount = 0;
				foreach (System.Drawing.Printing.PaperSize paperSize in printerSettings.PaperSizes)
				{
					if (!paperNames.Contains(paperSize.PaperName))
					{
						continue;
					}
					createdCount++;
					string timestamp = DateTime.Now.ToString(StringResources.Get(-108795795));
					PrintJob printJob = new PrintJob(printerSettings.PrinterName + StringResources.Get(-108799485) + paperSize.PaperName + StringResources.Get(-108799485) + timestamp, printerSettings.PrinterName + StringResources.Get(-108799485) + paperSize.PaperName, PrintMode.Instantanea, DeviceKind.Impresora, printerSettings.PrinterName, paperSize.PaperName, paperSize.PaperName, new PrintSize(PaperCatalog.GetPrinter(printerSettings.PrinterName).GetPaperDimensionsMm(paperSize.PaperName)), new PrintSize(PaperCatalog.GetPrinter(printerSettings.PrinterName).GetPaperDimensionsMm(paperSize.PaperName)));
					ServicesController.Controller.SaveService(printJob);
					// Cell numbers are 1-based. With columnCount 3 and itemCount 4, the first new
					// card is cell 5: row 5/3 = 1, column 5%3-1 = 1. The next is cell 6, an exact
					// multiple, so the row drops back to 1 and the column becomes 2.
					int cellNumber = itemCount + createdCount;
					int row = cellNumber / columnCount;
					if (cellNumber % columnCount == 0)
					{
						row--;
					}
					// The row definition is queued before the card that needs it, and BeginInvoke
					// calls at the same priority run in order, so the row exists when the cell is
					// placed. Raising the local rowCount stops later cards in the same run from
					// adding it again.
					if (row >= rowCount)
					{
						Dispatcher.BeginInvoke(new AddGridTrackHandler(AddGridTrack), new object[2] { grid, ListOrientation.Row });
						rowCount++;
					}
					// The column is the cell number's position in its row, counted from 0; a
					// remainder of 0 means the last column.
					int column = cellNumber % columnCount;
					if (column == 0)
					{
						column = columnCount - 1;
					}
					else
					{
						column--;
					}
					Dispatcher.BeginInvoke(new AddServiceCellHandler(AddServiceCell), new object[5] { grid, ViewMode.ServiceDisplayer, printJob, row, column });
				}
				Dispatcher.BeginInvoke(new ToggleBusyHandler(ToggleOverlay), new object[1] { busyOverlay });
			}
			catch (Exception e)
			{
				// A failure ends the run. Services already saved and cards already queued stay.
				AppHelper.LogError(typeof(PrinterPanel), StringResources.Get(-108795897) + printerSettings.PrinterName, e);
				Dispatcher.BeginInvoke(new ToggleBusyHandler(ToggleOverlay), new object[1] { busyOverlay });
			}
		}

		private void ToggleOverlay(EmptyPanel overlay)
		{
			if (overlay.Visibility == Visibility.Hidden)
			{
				overlay.Visibility = Visibility.Visible;
			}
			else
			{
				overlay.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Only ServiceDisplayer creates a card. Adding it to serviceItems lets later notifications
		/// reach it.
		/// </summary>
		private void AddServiceCell(Grid grid, ViewMode kind, PrintJob printJob, int row, int column)
		{
			if (kind == ViewMode.ServiceDisplayer)
			{
				PrinterItemControl item = new PrinterItemControl(this, printJob, column, row);
				Grid.SetRow(item, row);
				Grid.SetColumn(item, column);
				item.Margin = new Thickness(10.0);
				serviceGrid.Children.Add(item);
				serviceItems.Add(item);
			}
		}

		private void AddGridTrack(Grid grid, ListOrientation axis)
		{
			switch (axis)
			{
			case ListOrientation.Column:
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				break;
			case ListOrientation.Row:
				grid.RowDefinitions.Add(new RowDefinition());
				break;
			}
		}

		/// <summary>
		/// Removes the card from the grid, the list and the controller's cache by its job id. The
		/// remaining cards keep their cells.
		/// </summary>
		internal void RemoveServiceItem(PrinterItemControl item)
		{
			serviceGrid.Children.Remove(item);
			serviceItems.Remove(item);
			ServicesController.Controller.RemoveCachedService(item.GetPrintJob().GetId());
		}

		/// <summary>
		/// Passes the id to every card, so each card decides whether the event concerns it. With no
		/// cards, nothing is called or logged; NotifyServiceSaved follows the same pattern but
		/// never logs.
		/// </summary>
		internal void NotifyServiceSelected(string id)
		{
			if (serviceItems.Count > 0)
			{
				foreach (IServiceItem item in serviceItems)
				{
					item.OnServiceSelected(id);
				}
				AppHelper.LogInfo(StringResources.Get(-108795858), this);
			}
		}

		internal void NotifyServiceRemoved(string id)
		{
			if (serviceItems.Count > 0)
			{
				foreach (IServiceItem item in serviceItems)
				{
					item.OnServiceRemoved(id);
				}
				AppHelper.LogInfo(StringResources.Get(-108795428), this);
			}
		}

		internal void NotifyCardRemoved(int removedIndex)
		{
			if (serviceItems.Count > 0)
			{
				foreach (IServiceItem item in serviceItems)
				{
					item.OnCardRemoved(removedIndex);
				}
				AppHelper.LogInfo(StringResources.Get(-108795506), this);
			}
		}

		internal void NotifyServiceSaved(string id)
		{
			if (serviceItems.Count > 0)
			{
				foreach (IServiceItem item in serviceItems)
				{
					item.OnServiceSaved(id);
				}
			}
		}

		private sealed partial class ServiceCreationContext
		{
			public PrinterPanel owner;

			public PrinterSettings settings;

			public List<string> paperNames;

			public int itemCount;

			public int rowCount;

			public int columnCount;

			public void Run()
			{
				owner.CreatePrinterServices(owner.serviceGrid, settings, paperNames, itemCount, rowCount, columnCount);
			}
		}

		private delegate void AddServiceCellHandler(Grid grid, ViewMode kind, PrintJob printJob, int row, int column);

		private delegate void AddGridTrackHandler(Grid grid, ListOrientation axis);

		private delegate void ToggleBusyHandler(EmptyPanel overlay);
	}
}
