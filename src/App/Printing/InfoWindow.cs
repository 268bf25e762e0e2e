/*
 * Fills the information window with a help text picked by the saved language setting, adding it
 * one non-blank line at a time.
 */
using System.Windows;

namespace App.Printing
{
    public sealed partial class InfoWindow : System.Windows.Window
    {
        private string infoText = LocalizedResources.GetInfoText();

        public InfoWindow()
        {
            InitializeComponent();
            // Languages without a case here keep the text from the field initializer.
            switch (AppHelper.ParseLanguage(AppSettings.GetInstance().GetValue(StringResources.Get(-108802496))))
            {
                case global::Language.English:
                    infoText = LocalizedResources.GetInfoTextEnglish();
                    break;
                case global::Language.Deutsch:
                    infoText = LocalizedResources.GetInfoTextDeutsch();
                    break;
                case global::Language.Polski:
                    infoText = LocalizedResources.GetInfoTextPolski();
                    break;
                case global::Language.Nederlands:
                    infoText = LocalizedResources.GetInfoTextNederlands();
                    break;
            }
            FillContent();
        }

        private void FillContent()
        {
            // Split breaks on every single character of the separator string, and pieces that are
            // blank after trimming are skipped.
            foreach (string line in infoText.Split(StringResources.Get(-108804405).ToCharArray()))
            {
                if (!line.Trim().Equals(string.Empty))
                {
                    // Each kept line has the other resource string replaced by the separator and
                    // gets the separator appended, and it is added after the text the block
                    // already holds.
                    ContentTextBlock.Text = string.Concat(ContentTextBlock.Text, line.Replace(StringResources.Get(-108799141), StringResources.Get(-108804405)), StringResources.Get(-108804405));
                }
            }
        }
    }
}
