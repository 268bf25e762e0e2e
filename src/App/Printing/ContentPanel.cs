/*
 * Code-behind for a WPF user control whose constructor only loads the content its markup defines.
 */
namespace App.Printing
{
    public sealed partial class ContentPanel : System.Windows.Controls.UserControl
    {
        public ContentPanel()
        {
            InitializeComponent();
        }
    }
}
