/*
 * Shows the saved print services as cards and applies the chosen one on close. LoadServices
 * filters the services, lays out the cards and marks the card whose id matches the current job.
 * OnCloseClick then writes the chosen PrintJob into the session and into either the crop tile or
 * the owning batch window, depending on the session's mode.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
	/// <summary>
	/// Lógica de interacción para ServiceSelectionWindow.xaml
	/// </summary>
	public sealed partial class ServiceSelectionWindow : Window
	{
		private ItemCard selectedItem;

		private CropTile tile;

		private PrintMode mode;

		private string filter;

		public ServiceSelectionWindow(CropTile controlador, PrintMode modo, string filtro)
		{
			filter = filtro;
			mode = modo;
			tile = controlador;
			InitializeComponent();
			base.DataContext = this;
			LoadServices();
		}

		public ItemCard GetSelectedItem()
		{
			return selectedItem;
		}

		public void SetSelectedItem(ItemCard value)
		{
			selectedItem = value;
		}

		public void LoadServices()
		{
			UiHelper.ClearGrid(serviceGrid);
			Hashtable allServices = ServicesController.Controller.GetAllServices();
			int columnsPerRow = UiHelper.BuildGridDefinitions(allServices.Count, serviceGrid, 2, 2);
			int column = 0;
			int row = 0;
			foreach (PrintJob service in allServices.Values)
			{
				// A service is listed if its paper name contains a primary or secondary label, or
				// whenever the filter differs from the stored value, so that value is the only
				// filter that hides services.
				if (ContainsAny(TextResources.SecondaryLabels, service.GetPaperName()) || ContainsAny(TextResources.PrimaryLabels, service.GetPaperName()) || filter != StringResources.Get(-108801165))
				{
					ItemCard itemCard = new ItemCard(this);
					itemCard.txt_nombre = service.GetName();
					itemCard.txt_tipo = service.GetPrinterName();
					itemCard.txt_tamanyo = service.GetPaperSize().SizeText();
					itemCard.txt_destino = service.GetDestination();
					// The current job id comes from the crop tile's snapshot when a tile was
					// given, otherwise from the session's current page. If several cards match,
					// the last one becomes the selected item.
					string selectedId = ((tile == null) ? AppHelper.Session.CurrentPage().GetServiceInfo() : tile.GetSnapshotItem().GetPrintJob()).GetId();
					itemCard.IsSelected(service.GetId().Equals(selectedId));
					itemCard.ItemData(service);
					Grid.SetRow(itemCard, row);
					Grid.SetColumn(itemCard, column);
					itemCard.Margin = new Thickness(5.0);
					serviceGrid.Children.Add(itemCard);
					if (itemCard.IsSelected())
					{
						SetSelectedItem(itemCard);
						itemCard.ApplySelection(true);
					}
					// Only listed services advance the position, so filtered-out services leave no
					// gap.
					column++;
					if (column == columnsPerRow)
					{
						column = 0;
						row++;
					}
				}
			}
		}

		/// <summary>
		/// An ordinal, case-sensitive substring test. An empty set returns false.
		/// </summary>
		public static bool ContainsAny(string[] strSet, string valor)
		{
			foreach (string text in strSet)
			{
				if (valor.Contains(text))
				{
					return true;
				}
			}
			return false;
		}

		internal void ClearSelection()
		{
			// Every grid child is cast to ItemCard, so the grid must hold nothing else.
			foreach (ItemCard child in serviceGrid.Children)
			{
				child.ApplySelection(false);
			}
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			// A card must be selected before closing, otherwise GetSelectedItem returns null.
			PrintJob printJob = GetSelectedItem().ItemData();
			switch (AppHelper.Session.Mode())
			{
			// Instant mode needs a tile. The job goes to the tile and to the session layout item
			// stored under the tile's key, and it becomes the session template before the image
			// refreshes.
			case PrintMode.Instantanea:
				tile.ApplyImageRecord(printJob);
				((LayoutItem)AppHelper.Session.Resources()[tile.GetSnapshotItem().GetKey()]).SetPrintJob(printJob);
				AppHelper.Session.Template(printJob);
				tile.RefreshImage();
				break;
			// Batch mode requires the owner to be a BatchWindow.
			case PrintMode.Lote:
				AppHelper.Session.ChangeTemplate(printJob);
				AppHelper.Session.Template(printJob);
				((BatchWindow)base.Owner).ApplyPrintJob(printJob);
				break;
			}
			Window.GetWindow(this).Close();
		}
	}
}
