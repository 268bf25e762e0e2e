using System.Windows.Controls;

namespace App.Printing
{
    public sealed partial class PrinterItemControl : UserControl
    {
    }
}
