/*
 * Popup whose confirm button opens the owner's settings window on the register page and then
 * closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para AboutDialogWin.xaml
    /// </summary>
#pragma warning disable

    public partial class PopupWindow : Window
    {
        public PopupWindow()
        {
            InitializeComponent();
            AppHelper.LogInfo("After InitializeComponent Done...", this);
        }
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("CLOSE DIALOG.....");
            ((MainWindow)Owner).OpenSettingsWindow().NavigateToPage(PageKind.Register, null);
            this.Close();
        }

    }

#pragma warning restore
}
