using System.Windows;

namespace App.Printing
{
    public sealed partial class BatchWindow : Window
    {
    }
}
