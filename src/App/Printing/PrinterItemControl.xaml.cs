using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
    /// <summary>
    /// Card of one service on the printers page. It keeps its grid cell so that it can move back
    /// one cell when an earlier card is removed.
    /// </summary>
    public sealed partial class PrinterItemControl : UserControl, IServiceItem
    {
        private PrinterPanel owner;
        private PrintJob printJob;
        private int column;
        private int row;

        public PrinterItemControl(PrinterPanel owner, PrintJob printJob, int column, int row)
        {
            this.owner = owner;
            this.printJob = printJob;
            this.column = column;
            this.row = row;
            InitializeComponent();
            ShowService();
            ApplySelection(IsDefaultService());
        }

        public PrintJob GetPrintJob()
        {
            return printJob;
        }

        private void ShowService()
        {
            NameLabel.Content = printJob.GetName();
            TypeLabel.Content = printJob.GetPrinterName();
            SizeLabel.Content = printJob.GetPaperSize().SizeText();
            DestinationLabel.Content = printJob.GetDestination();
        }

        private void ApplySelection(bool selected)
        {
            SelectionBorder.BorderBrush = selected ? AppHelper.SelectedBrush : AppHelper.DefaultBrush;
            SelectionBorder.BorderThickness = new Thickness(selected ? 3.0 : 2.0);
        }

        /// <summary>
        /// Whether the setting of the instant or the batch default service names this card's
        /// service.
        /// </summary>
        private bool IsDefaultService()
        {
            AppSettings settings = AppSettings.GetInstance();
            return printJob.GetId().Equals(settings.GetValue(StringResources.Get(-108799586))) || printJob.GetId().Equals(settings.GetValue(StringResources.Get(-108799576)));
        }

        /// <summary>
        /// The card's service becomes the default service of its mode (of both for Ambos), the one
        /// each new session of that mode takes; then every card shows whether it is a default.
        /// </summary>
        private void OnSelectClick(object sender, MouseButtonEventArgs e)
        {
            AppSettings settings = AppSettings.GetInstance();
            if (printJob.GetMode() != PrintMode.Lote)
            {
                settings.SetValue(StringResources.Get(-108799586), printJob.GetId());
            }
            if (printJob.GetMode() != PrintMode.Instantanea)
            {
                settings.SetValue(StringResources.Get(-108799576), printJob.GetId());
            }
            settings.SaveSettings();
            owner.NotifyServiceSelected(printJob.GetId());
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            new PrintDialogWindow(owner, DialogMode.Edit, printJob)
            {
                Owner = Window.GetWindow(this)
            }.ShowDialog();
        }

        /// <summary>
        /// The later cards move back first, while this card still holds its index; then the service
        /// leaves the file, and the card leaves the grid, the list and the cache.
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (!DialogService.ConfirmWithYesNo(Window.GetWindow(this), StringResources.Get(-108792057) + printJob.GetName() + StringResources.Get(-108802824)))
            {
                return;
            }
            owner.NotifyCardRemoved(owner.serviceGrid.Children.IndexOf(this));
            owner.NotifyServiceRemoved(printJob.GetId());
            owner.RemoveServiceItem(this);
        }

        public void OnServiceSelected(string id)
        {
            ApplySelection(IsDefaultService());
        }

        public void OnServiceRemoved(string id)
        {
            if (printJob.GetId().Equals(id))
            {
                ServicesController.Controller.DeleteService(printJob);
            }
        }

        /// <summary>
        /// Cards after the removed index move back one cell, to the last column of the row above
        /// when they were in the first column.
        /// </summary>
        public void OnCardRemoved(int removedIndex)
        {
            if (owner.serviceGrid.Children.IndexOf(this) <= removedIndex)
            {
                return;
            }
            column--;
            if (column < 0)
            {
                column = owner.serviceGrid.ColumnDefinitions.Count - 1;
                row--;
            }
            Grid.SetColumn(this, column);
            Grid.SetRow(this, row);
        }

        /// <summary>
        /// The edit dialog reports the id of the service it saved; that card shows the new values.
        /// </summary>
        public void OnServiceSaved(string id)
        {
            if (printJob.GetId().Equals(id))
            {
                ShowService();
            }
        }
    }
}
