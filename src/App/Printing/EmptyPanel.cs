/*
 * A user control with no behaviour of its own beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace App.Printing
{
    public sealed partial class EmptyPanel : UserControl
    {
        public EmptyPanel() => InitializeComponent();
    }
}
