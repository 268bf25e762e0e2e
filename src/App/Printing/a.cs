using Microsoft.Xaml.Behaviors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Printing
{
    public sealed class WatermarkBehavior : Behavior<System.Windows.Controls.TextBox>
    {
        private bool isWatermarkShown;
        private Brush originalForeground;
        private string watermarkText;
        private Brush watermarkBrush;

        public WatermarkBehavior()
        {
        }

        public string WatermarkText
        {
            get { return watermarkText; }
            set { watermarkText = value; }
        }

        public Brush WatermarkBrush
        {
            get { return watermarkBrush; }
            set { watermarkBrush = value; }
        }

        protected override void OnAttached()
        {
            // Captured before any hint is shown so HideWatermark can restore the user's colour
            // rather than WatermarkBrush.
            originalForeground = AssociatedObject.Foreground;
            base.OnAttached();
            // WatermarkText must be set before the behavior attaches; setting it later shows
            // nothing until the box first loses focus empty.
            if (WatermarkText != null)
            {
                ShowWatermark();
            }
            AssociatedObject.GotFocus += OnGotFocus;
            AssociatedObject.LostFocus += OnLostFocus;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // A box left holding only spaces keeps them; the hint returns only when the text is
            // fully empty.
            if (AssociatedObject.Text.Length == 0 && WatermarkText != null)
            {
                ShowWatermark();
            }
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (isWatermarkShown)
            {
                // Only clear the box when the hint is up; otherwise focusing a filled field would
                // erase what the user typed.
                HideWatermark();
            }
        }

        private void ShowWatermark()
        {
            // Show and hide set the text itself, so while the hint is shown AssociatedObject.Text
            // holds the hint, not user input; code reading Text must check isWatermarkShown first.
            AssociatedObject.Foreground = WatermarkBrush;
            AssociatedObject.Text = GetWatermarkText();
            isWatermarkShown = true;
        }

        private void HideWatermark()
        {
            AssociatedObject.Foreground = originalForeground;
            AssociatedObject.Text = string.Empty;
            isWatermarkShown = false;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.GotFocus -= OnGotFocus;
            AssociatedObject.LostFocus -= OnLostFocus;
        }

        /// <summary>
        /// WatermarkText is a lookup key, not the text shown; each known key maps to a translated
        /// string.
        /// </summary>
        private string GetWatermarkText()
        {
            LocalizationManager localization = LocalizationManager.GetInstance();
            string key = WatermarkText;
            if (key == StringResources.Get(-108791426))
            {
                return localization.Translate(StringResources.Get(-108791500));
            }
            if (key == StringResources.Get(-108791552))
            {
                return localization.Translate(StringResources.Get(-108791103));
            }
            if (key == StringResources.Get(-108791534))
            {
                return localization.Translate(StringResources.Get(-108791078));
            }
            if (key == StringResources.Get(-108791515))
            {
                return localization.Translate(StringResources.Get(-108791051));
            }
            // A WatermarkText matching none of the four keys shows an empty hint, though the box
            // still counts as showing one.
            return string.Empty;
        }
    }

    public sealed partial class ContentPanel : System.Windows.Controls.UserControl
    {
        public ContentPanel()
        {
            InitializeComponent();
        }
    }

    public sealed partial class InfoWindow : System.Windows.Window
    {
        /// <summary>
        /// Default text kept when the configured language matches none of the cases below.
        /// </summary>
        private string infoText = LocalizedResources.GetInfoText();

        public InfoWindow()
        {
            InitializeComponent();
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
            // Blank or whitespace-only lines are dropped, and each kept line is appended followed
            // by the separator, so the result always ends with one.
            foreach (string line in infoText.Split(StringResources.Get(-108804405).ToCharArray()))
            {
                if (!line.Trim().Equals(string.Empty))
                {
                    // Appends to whatever ContentTextBlock already holds, so calling FillContent
                    // twice duplicates the text.
                    ContentTextBlock.Text = string.Concat(ContentTextBlock.Text, line.Replace(StringResources.Get(-108799141), StringResources.Get(-108804405)), StringResources.Get(-108804405));
                }
            }
        }
    }

    public sealed partial class RunChoiceWindow : System.Windows.Window
    {
        private PrintMode runMode;
        private PhotoGalleryWindow immediateRunner;
        private BatchWindow batchRunner;

        public RunChoiceWindow(System.Windows.Window owner, PrintMode mode)
        {
            // The mode must be set before the switch reads it back, and the owner cast must match
            // it: Instantanea expects a PhotoGalleryWindow, Lote a BatchWindow, or the cast
            // throws.
            SetRunMode(mode);
            switch (GetRunMode())
            {
                case PrintMode.Instantanea:
                    SetImmediateRunner((PhotoGalleryWindow)owner);
                    break;
                case PrintMode.Lote:
                    SetBatchRunner((BatchWindow)owner);
                    break;
            }
            InitializeComponent();
        }

        public PrintMode GetRunMode()
        {
            return runMode;
        }

        internal void SetRunMode(PrintMode mode)
        {
            runMode = mode;
        }

        public PhotoGalleryWindow GetImmediateRunner()
        {
            return immediateRunner;
        }

        public void SetImmediateRunner(PhotoGalleryWindow runner)
        {
            immediateRunner = runner;
        }

        public BatchWindow GetBatchRunner()
        {
            return batchRunner;
        }

        public void SetBatchRunner(BatchWindow runner)
        {
            batchRunner = runner;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).Close();
        }

        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDispatcher dispatcher = new PrintDispatcher();
            // The layout file is written before dispatch, so it is saved even when dispatch then
            // fails.
            LayoutStore.GetInstance().WriteLayoutFile(AppHelper.Session);
            switch (GetRunMode())
            {
                case PrintMode.Instantanea:
                    // Only a successful dispatch returns the owner to the menu; on failure this
                    // window stays open behind dialog 17 so the user can retry or cancel.
                    if (dispatcher.Dispatch(AppHelper.Session.Resources(), GetRunMode()))
                    {
                        GetImmediateRunner().ReturnToMenu();
                    }
                    else
                    {
                        DialogService.ShowNumberedDialog(17);
                    }
                    break;
                case PrintMode.Lote:
                    if (dispatcher.Dispatch(AppHelper.Session.Pages(), GetRunMode()))
                    {
                        GetBatchRunner().ReturnToMenu();
                    }
                    else
                    {
                        DialogService.ShowNumberedDialog(17);
                    }
                    break;
            }
            // Tracked for every run click, whether dispatch succeeded or failed and for any mode.
            AppHelper.LogInfo(StringResources.Get(-108796728), this);
        }
    }

    public sealed partial class HtmlViewWindow : System.Windows.Window
    {
        public HtmlViewWindow(string html)
        {
            InitializeComponent();
            // The HTML is loaded only once, when the window is built; NavigateToString needs the
            // browser control that InitializeComponent creates.
            HtmlBrowser.NavigateToString(html);
        }
    }
}
