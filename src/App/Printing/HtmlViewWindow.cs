/*
 * Shows the HTML string it is given in the window's browser, once its components are initialized.
 */
namespace App.Printing
{
    public sealed partial class HtmlViewWindow : System.Windows.Window
    {
        public HtmlViewWindow(string html)
        {
            InitializeComponent();
            HtmlBrowser.NavigateToString(html);
        }
    }
}
