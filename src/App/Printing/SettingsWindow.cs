/*
 * A settings window with a side menu of pages and a language selector, opened over MainWindow. The
 * constructor builds the title, fills the language list and preselects the stored language. The
 * menu handlers and NavigateToPage then show the PageGrid children picked by the name suffix after
 * the last '_' and mark the matching menu button. Choosing a language re-localizes the window and
 * saves the setting only when it differs from the stored one. Back returns to MainWindow without
 * ending the application, while any other close exits it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
    public sealed partial class SettingsWindow : Window
    {
        private string title;
        private LocalBBDDConnection localConnection;
        private AppSettings settings;
        private MainWindow mainWindow;
        /// <summary>
        /// These are the five menu buttons whose images HighlightPageButton swaps; the constructor
        /// fills the list once InitializeComponent has created them.
        /// </summary>
        private List<System.Windows.Controls.Button> pageButtons;
        /// <summary>
        /// NavigateToPage creates this the first time the About page is requested and reuses it on
        /// later visits.
        /// </summary>
        private AboutPage aboutPage;
        public SettingsWindow(MainWindow mainWindow)
        {
            localConnection = new LocalBBDDConnection();
            settings = AppSettings.GetInstance();
            pageButtons = new List<System.Windows.Controls.Button>();
            SetMainWindow(mainWindow);
            Loaded += OnLoaded;
            // _Title raises no change notice, so it is composed before DataContext is set, which
            // is when a binding would first read it. The version string sits between two resource
            // strings.
            _Title = string.Concat(StringResources.Get(-108793792), MainWindow.FullVersion, StringResources.Get(-108792346));
            InitializeComponent();
            DataContext = this;
            // The notice shows only when the setting stored under one resource key equals another
            // resource string; any other value hides it.
            NoticeLabel.Visibility = StringResources.Get(-108798290).Equals(settings.GetValue(StringResources.Get(-108799605))) ? Visibility.Visible : Visibility.Hidden;
            // Only these five buttons take part in highlighting; the Nav_ buttons that
            // NavigateToPage uses as name fallbacks are not in this list.
            pageButtons.Add(PageButton_Printers);
            pageButtons.Add(PageButton_Summary);
            pageButtons.Add(PageButton_Incidents);
            pageButtons.Add(PageButton_Updates);
            pageButtons.Add(PageButton_Settings);
            // The order of these nine items must match the index switch below and the resource
            // strings compared in OnLanguageChanged. Item 0 matches no language case there, so
            // selecting it reads back as Espanyol.
            LanguageBox.Items.Add(StringResources.Get(-108792335));
            LanguageBox.Items.Add(StringResources.Get(-108792445));
            LanguageBox.Items.Add(StringResources.Get(-108792419));
            LanguageBox.Items.Add(StringResources.Get(-108792401));
            LanguageBox.Items.Add(StringResources.Get(-108792399));
            LanguageBox.Items.Add(StringResources.Get(-108792509));
            LanguageBox.Items.Add(StringResources.Get(-108792492));
            LanguageBox.Items.Add(StringResources.Get(-108792475));
            LanguageBox.Items.Add(StringResources.Get(-108792460));
            // Maps the stored language to a list position: Catalan through Frances take 1 to 8,
            // and any other value, Espanyol included, selects 0. For example, a stored Italiano
            // selects index 7.
            switch (AppHelper.ParseLanguage(settings.GetValue(StringResources.Get(-108802496))))
            {
                case global::Language.Catalan:
                    LanguageBox.SelectedIndex = 1;
                    break;
                case global::Language.Euskara:
                    LanguageBox.SelectedIndex = 2;
                    break;
                case global::Language.English:
                    LanguageBox.SelectedIndex = 3;
                    break;
                case global::Language.Deutsch:
                    LanguageBox.SelectedIndex = 4;
                    break;
                case global::Language.Polski:
                    LanguageBox.SelectedIndex = 5;
                    break;
                case global::Language.Nederlands:
                    LanguageBox.SelectedIndex = 6;
                    break;
                case global::Language.Italiano:
                    LanguageBox.SelectedIndex = 7;
                    break;
                case global::Language.Frances:
                    LanguageBox.SelectedIndex = 8;
                    break;
                default:
                    LanguageBox.SelectedIndex = 0;
                    break;
            }
            AppHelper.LogInfo(StringResources.Get(-108792569), this);
        }
        public string _Title
        {
            get => title;
            set => title = value;
        }
        private MainWindow GetMainWindow() => mainWindow;
        private void SetMainWindow(MainWindow window) => mainWindow = window;
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// AppHelper.ExitApplication runs only when the window is still visible as it closes. OnBackClick hides
        /// it first, so closing through Back skips the call.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // GetWindow(this) resolves to this window itself, so the check reads the window's own
            // Visibility.
            if (GetWindow(this).Visibility == Visibility.Visible)
                AppHelper.ExitApplication();
        }
        /// <summary>
        /// Each menu handler passes the clicked button's Name. When that name is non-empty,
        /// NavigateToPage picks the page from its suffix alone and ignores the PageKind argument.
        /// </summary>
        private void OnPrintersClick(object sender, RoutedEventArgs e)
        {
            NavigateToPage(PageKind.Printers, ((System.Windows.Controls.Button)sender).Name);
        }
        private void OnSummaryClick(object sender, RoutedEventArgs e)
        {
            NavigateToPage(PageKind.Summary, ((System.Windows.Controls.Button)sender).Name);
        }
        private void OnIncidentsClick(object sender, RoutedEventArgs e)
        {
            NavigateToPage(PageKind.Incidents, ((System.Windows.Controls.Button)sender).Name);
        }
        private void OnUpdatesClick(object sender, RoutedEventArgs e)
        {
            NavigateToPage(PageKind.Updates, ((System.Windows.Controls.Button)sender).Name);
        }
        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            NavigateToPage(PageKind.Settings, ((System.Windows.Controls.Button)sender).Name);
        }
        public void NavigateToPage(PageKind page, string buttonName)
        {
            // Every navigation hides the scroller and shows the content grid, whichever page is
            // chosen.
            PageScroller.Visibility = Visibility.Hidden;
            ContentGrid.Visibility = Visibility.Visible;
            // A null or empty buttonName, as when called from code, falls back to the matching Nav
            // button's name. Register opens the incidents page, which sends the licence e-mail and
            // the offline state with a ticket; LiveTest opens the updates page, whose update button
            // follows the flag that made ConfirmWindow appear. The About page has no button and is
            // created on first use.
            if (buttonName == string.Empty || buttonName == null)
            {
                switch (page)
                {
                    case PageKind.Printers:
                        buttonName = Nav_Printers.Name;
                        break;
                    case PageKind.Summary:
                        buttonName = Nav_Summary.Name;
                        break;
                    case PageKind.Incidents:
                    case PageKind.Register:
                        buttonName = Nav_Incidents.Name;
                        break;
                    case PageKind.Updates:
                    case PageKind.LiveTest:
                        buttonName = Nav_Updates.Name;
                        break;
                    case PageKind.Settings:
                        buttonName = Nav_Settings.Name;
                        break;
                    case PageKind.About:
                        // Adding the page to PageGrid makes it one of the children the loop below
                        // shows or hides. Its name 'Page_About' yields the suffix 'About'.
                        if (aboutPage == null)
                            PageGrid.Children.Add(aboutPage = new AboutPage { Name = "Page_About" });
                        buttonName = aboutPage.Name;
                        break;
                }
            }
            // Button and page names share the suffix after the last '_'. Matching uses a Contains
            // check, so a short suffix could match several pages or buttons.
            string pageName = buttonName.Split('_').Last();
            // Example: a buttonName of 'PageButton_Printers' gives 'Printers', so every child
            // whose name contains 'Printers' becomes visible and all others are hidden. Each child
            // must be a UserControl, or the foreach cast throws.
            foreach (System.Windows.Controls.UserControl uiElement in PageGrid.Children)
            {
                if (uiElement.Name.Contains(pageName))
                    uiElement.Visibility = Visibility.Visible;
                else
                    uiElement.Visibility = Visibility.Hidden;
            }
            // The same suffix chooses the highlighted menu button. For the About page, a listed
            // button is marked open only if its name contains 'About'.
            HighlightPageButton(pageName);
        }
        private void HighlightPageButton(string pageName)
        {
            // Each listed button gets the open image when its name contains pageName and the other
            // image otherwise, so marks from an earlier navigation are reset on every call.
            foreach (System.Windows.Controls.Button button in pageButtons)
                UiHelper.SwapButtonImage(button, button.Name.Contains(pageName), UiHelper.OpenImageSuffix);
        }
        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // Hide must run before Close: with the order swapped, OnClosed would find the window
            // visible and call AppHelper.ExitApplication.
            GetMainWindow().Show();
            Window.GetWindow(this).Hide();
            Window.GetWindow(this).Close();
        }
        public void SetNoticeVisibility(Visibility visibility)
        {
            // Keeps this window's notice and MainWindow's status label in the same state.
            NoticeLabel.Visibility = visibility;
            GetMainWindow().StatusLabel.Visibility = visibility;
        }
        private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            // Espanyol stays the result for any name that matches none of the checks below.
            global::Language language = global::Language.Espanyol;
            string languageName = LanguageBox.SelectedValue.ToString();
            if (languageName != null)
            {
                int length = languageName.Length;
                // The switch on length, and on one character for lengths 7 and 8, only narrows
                // which resource string to compare; the exact equality test then decides the
                // language. A name that fails that test, has length 9 or has any length not listed
                // stays Espanyol.
                switch (length)
                {
                    case 7:
                        switch (languageName[1])
                        {
                            case 'E':
                                if (languageName == StringResources.Get(-108792399))
                                {
                                    language = global::Language.Deutsch;
                                    break;
                                }
                                break;
                            case 'N':
                                if (languageName == StringResources.Get(-108792401))
                                {
                                    language = global::Language.English;
                                    break;
                                }
                                break;
                            case 'U':
                                if (languageName == StringResources.Get(-108792419))
                                {
                                    language = global::Language.Euskara;
                                    break;
                                }
                                break;
                        }
                        break;
                    case 8:
                        switch (languageName[0])
                        {
                            case 'F':
                                if (languageName == StringResources.Get(-108792460))
                                {
                                    language = global::Language.Frances;
                                    break;
                                }
                                break;
                            case 'I':
                                if (languageName == StringResources.Get(-108792475))
                                {
                                    language = global::Language.Italiano;
                                    break;
                                }
                                break;
                        }
                        break;
                    case 9:
                        break;
                    case 10:
                        if (languageName == StringResources.Get(-108792492))
                        {
                            language = global::Language.Nederlands;
                            break;
                        }
                        break;
                    case 15:
                        if (languageName == StringResources.Get(-108792445))
                        {
                            language = global::Language.Catalan;
                            break;
                        }
                        break;
                    default:
                        // Length 6 has no case of its own, so the default branch tests it.
                        if (length == 6 && languageName == StringResources.Get(-108792509))
                        {
                            language = global::Language.Polski;
                            break;
                        }
                        break;
                }
            }
            // Re-localization and saving happen only when the choice differs from the stored
            // language, so reselecting it skips both. The log line below runs either way.
            if (AppHelper.ParseLanguage(settings.GetValue(StringResources.Get(-108802496))) != language)
            {
                LocalizationManager.GetInstance().Initialize(this, language);
                // The choice is written back under the same key the constructor reads and is saved
                // to storage at once.
                settings.SetValue(StringResources.Get(-108802496), AppHelper.StringType(language));
                settings.SaveSettings();
            }
            AppHelper.LogInfo(StringResources.Get(-108792534) + language.ToString(), this);
        }
    }
}
