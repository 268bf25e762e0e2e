/*
 * A window that logs a message once its XAML components are initialized and ends the whole
 * application when its OK button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para InfoWindow2.xaml
    /// </summary>
    public sealed partial class InfoWindow2 : Window
    {
        public InfoWindow2()
        {
            InitializeComponent();
            AppHelper.LogInfo(StringResources.Get(-108795099), this);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            AppHelper.ExitApplication();
        }
    }
}
