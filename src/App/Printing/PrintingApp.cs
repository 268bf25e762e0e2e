using System;
using System.Windows;

namespace App.Printing
{
    /// <summary>
    /// Lógica de interacción para PrintingApp.xaml
    /// </summary>
    public sealed partial class PrintingApp : Application
    {
        public PrintingApp()
        {
            // The start window's URI comes from the localized string table, not from the XAML.
            StartupUri = new Uri(StringResources.Get(-108799926), UriKind.Relative);
        }
    }
}
