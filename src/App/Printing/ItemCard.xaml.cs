/*
 * Selectable card for one print job inside a ServiceSelectionWindow. A click asks the parent to
 * clear its selection and then flips this card's flag. ApplySelection redraws the border and
 * reports the card back to the parent through SetSelectedItem. The four text properties feed the
 * XAML bindings, since the card is its own DataContext.
 */
using IXRIVEX.Auxiliar.Controllers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para ItemCard.xaml
    /// </summary>
#pragma warning disable
    public partial class ItemCard : UserControl
    {
        private bool isSelected;
        private PrintJob itemData;
        private ServiceSelectionWindow parentPanel;

        public string txt_nombre { get; set; }

        public string txt_tipo { get; set; }

        public string txt_tamanyo { get; set; }

        public string txt_destino { get; set; }

        public bool IsSelected() { return isSelected; }
        public void IsSelected(bool value) { isSelected = value; }
        public PrintJob ItemData() { return itemData; }
        public void ItemData(PrintJob value) { itemData = value; }
        public ServiceSelectionWindow ParentPanel() { return parentPanel; }
        public void ParentPanel(ServiceSelectionWindow value) { parentPanel = value; }

        public ItemCard(ServiceSelectionWindow padre)
        {
            this.ParentPanel(padre);
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The null check only guards ClearSelection. ApplySelection still needs a parent, so a
        /// card built with a null parent throws on click.
        /// </summary>
        public void OnSelectClick(object sender, RoutedEventArgs e)
        {
            if (ParentPanel() != null)
            {
                ParentPanel().ClearSelection();    // Deseleccionamos todos
            }

            // Toggles from this card's own flag after the parent has cleared its selection.
            this.ApplySelection(!this.IsSelected());
        }
        /// <summary>
        /// Calls SetSelectedItem with this card on both selecting and deselecting, so the parent
        /// must handle both.
        /// </summary>
        public void ApplySelection(bool selected)
        {
            this.IsSelected(selected);
            // Selected cards get a 3-unit border in the selected brush, and others get a 2-unit
            // border in the default brush.
            if (IsSelected())
            {
                SelectionBorder.BorderThickness = new Thickness(3);
                SelectionBorder.BorderBrush = AppHelper.SelectedBrush;
            }
            else
            {
                SelectionBorder.BorderThickness = new Thickness(2);
                SelectionBorder.BorderBrush = AppHelper.DefaultBrush;
            }

            ParentPanel().SetSelectedItem(this);
        }
    }
#pragma warning restore
}
