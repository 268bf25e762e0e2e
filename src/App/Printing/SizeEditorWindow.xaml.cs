using System.Windows;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing {
    /// <summary>
    /// Ventana para añadir un tamaño guardado (nombre, ancho y alto)
    /// </summary>
    public sealed partial class SizeEditorWindow : Window {
        //Ventana del servicio que recibe el tamaño nuevo
        private PrintDialogWindow owner;

        public SizeEditorWindow(PrintDialogWindow owner) {
            this.owner = owner;
            InitializeComponent();
        }

        /// <summary>
        /// Guarda el tamaño, reordena la lista de tamaños y lo añade y selecciona en la ventana del
        /// servicio. The window stays open while the name is empty or a side is not a number. A
        /// name already saved is not written again, since a repeated name breaks the sizes table;
        /// it is only selected.
        /// </summary>
        private void Accept_Clicked(object sender, RoutedEventArgs e) {
            double width, height;
            if (NameTextBox.Text.Trim() == string.Empty || !double.TryParse(WidthTextBox.Text, out width) || !double.TryParse(HeightTextBox.Text, out height)) {
                return;
            }
            PrintSize size = new PrintSize(NameTextBox.Text, width, height);
            if (!owner.Exists(size)) {
                ServicesController.Controller.SaveSize(size);
                ServicesController.Controller.OrderSizes();
            }
            owner.AddSizeEntry(size);
            Close();
        }
    }
}
