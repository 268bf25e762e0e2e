/*
 * Shows one file's full path, name, type, size and destination as strings, binding its XAML to
 * itself by becoming its own DataContext. Each property only stores its field and raises no change
 * notice, so a value set after the bindings have read it does not reach the screen.
 */
using System.Windows.Controls;

namespace App.Printing
{
    public sealed partial class FileInfoPanel : UserControl
    {
        private string fullPath;
        private string name;
        private string type;
        private string size;
        private string destination;
        public FileInfoPanel()
        {
            InitializeComponent();
            DataContext = this;
        }
        public string FullPath
        {
            get => fullPath;
            set => fullPath = value;
        }
        public string txt_nombre
        {
            get => name;
            set => name = value;
        }
        public string txt_tipo
        {
            get => type;
            set => type = value;
        }
        public string txt_tamanyo
        {
            get => size;
            set => size = value;
        }
        public string txt_destino
        {
            get => destination;
            set => destination = value;
        }
    }
}
