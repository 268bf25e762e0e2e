using System.Windows.Controls;

// Summary page of the settings window (PageKind.Summary); SettingsWindow.xaml places it by name.
public sealed partial class SummaryPanel : UserControl
{
    public SummaryPanel() => InitializeComponent();
}
