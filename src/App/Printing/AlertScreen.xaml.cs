/*
 * Shows a given message in a window with a close button; the window binds to its own properties.
 */
using System.Windows;

namespace App.Printing
{
#pragma warning disable

    /// <summary>
    /// Lógica de interacción para AlertScreen.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string message)
        {
            // Set before DataContext is assigned, because Message raises no change notice and a
            // later change would not reach the bindings.
            this.Message = message;
            InitializeComponent();
            this.DataContext = this;
        }

        public string Message { get; set; }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
#pragma warning restore
}
