/*
 * Settings panel for the output folder, margin and padding. LoadSettings fills the three boxes
 * from stored settings and falls back to the default folder path and 15 for empty values. Edits
 * collect in a pending table keyed by setting name, and the save button writes and saves them. The
 * folder is queued only while its text names an existing directory. The numeric boxes block typed
 * characters other than digits, dots and minus signs.
 */
using IXRIVEX;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.Printing
{
#pragma warning disable
    /// <summary>
    /// Lógica de interacción para UnidadFabrScreen.xaml
    /// </summary>
    public partial class SettingsPanel : UserControl
    {

        Hashtable pendingValues;
        public SettingsPanel()
        {
            InitializeComponent();
            // Created before LoadSettings, so the TextChanged handlers find a table when
            // LoadSettings fills in the text.
            PendingValues(new Hashtable());
            LoadSettings();
        }

        /// <summary>
        /// Matches any character that is not a digit, '.' or '-'. A typed "7" is let through, while
        /// "a" is marked handled and dropped.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

        private void BrowseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // Show folder browser dialog box
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            // DialogResult text is never empty, so only a non-empty SelectedPath changes the box.
            // A cancelled new dialog leaves it empty.
            if (folderDialog.ShowDialog().ToString() != string.Empty && folderDialog.SelectedPath != string.Empty)
            {
                FolderTextBox.Text = folderDialog.SelectedPath;
            }
            AppHelper.LogInfo("Done...", this);
        }

        private void NumericTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = _regex.IsMatch(e.Text);
        }

        private void MarginTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PendingValues()[StringResources.Get(-108799720)] = MarginTextBox.Text;
        }


        private void PaddingTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            PendingValues()[StringResources.Get(-108799691)] = PaddingTextBox.Text;
        }

        private void FolderTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing a path keystroke by keystroke queues each existing prefix in turn. For
            // example, "C:\" is queued, "C:\D" is skipped, and "C:\Data" replaces the entry if
            // that folder exists.
            if (System.IO.Directory.Exists(FolderTextBox.Text))
            {
                PendingValues()[StringResources.Get(-108799742)] = FolderTextBox.Text;
            }
        }

        private void BtnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            new IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection();
            // Writes every pending key, including values loaded unchanged, then persists once.
            // TextBox text is never null, so ToString does not throw here.
            foreach (string key in PendingValues().Keys)
            {
                global::AppSettings.GetInstance().SetValue(key, PendingValues()[key].ToString());
            }
            global::AppSettings.GetInstance().SaveSettings();
            DialogService.ShowNumberedDialog(19);
            AppHelper.LogInfo("Done...", this);
        }

        private void BtnDefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            ResetDefaults();
        }

        /// <summary>
        /// Changes only the boxes. The new values reach storage only through the pending table on
        /// the next save.
        /// </summary>
        internal void ResetDefaults()
        {
            FolderTextBox.Text = IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection.VALUE_DEFAULT_FOLDER_PATH;
            MarginTextBox.Text = 15.ToString();
            PaddingTextBox.Text = 15.ToString();
        }

        public System.Collections.Hashtable PendingValues()
        {
            return pendingValues;
        }

        public void PendingValues(System.Collections.Hashtable value)
        {
            pendingValues = value;
        }

        private void LoadSettings()
        {
            new IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection();
            FolderTextBox.Text = global::AppSettings.GetInstance().GetValue(StringResources.Get(-108799742));
            MarginTextBox.Text = global::AppSettings.GetInstance().GetValue(StringResources.Get(-108799720));
            PaddingTextBox.Text = global::AppSettings.GetInstance().GetValue(StringResources.Get(-108799691));
            if (FolderTextBox.Text == string.Empty)
            {
                FolderTextBox.Text = IXRIVEX.Auxiliar.Controllers.LocalBBDDConnection.VALUE_DEFAULT_FOLDER_PATH;
            }
            if (MarginTextBox.Text == string.Empty)
            {
                MarginTextBox.Text = 15.ToString();
            }
            if (PaddingTextBox.Text == string.Empty)
            {
                PaddingTextBox.Text = 15.ToString();
            }
        }

    }
#pragma warning restore
}
