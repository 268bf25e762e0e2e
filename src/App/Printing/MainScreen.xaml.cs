/*
 * Main window. Its constructor runs the whole start-up while a splash screen on its own thread
 * shows progress up to 100. Start-up loads settings and language, creates the service and
 * local-database objects, and reads margin and padding. It then sets the stored mode from the
 * first-run value, licence e-mail and activation result, reports the machine id to the service and
 * saves the settings. An exception is logged and kept as a load error for MainWindow_Loaded to
 * report. The busy flag makes each menu button show the offline dialog until Loaded clears it.
 * Buttons hide this window and open child windows.
 */
using System;
using System.Security.Principal;
using System.Windows;
using IXRIVEX.Auxiliar.Controllers;
using IXRIVEX;
using System.Threading;
using System.Windows.Threading;

namespace App.Printing
{
#pragma warning disable
    /// <summary>
    /// Lógica de interacción para MainScreen.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Splash created on the splash thread, and null before that thread assigns it and after
        /// CloseSplashWindow.
        /// </summary>
        SplashScreen screen_Preloader;
        public static string FullVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + "v";
        public static string DefaultLabel = "official";
        public string _Title { get; set; }
        private string _appVersion = FullVersion;

        public String AppVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        LocalBBDDConnection localConnection;
        ServiceClient serviceClient;
        ServicesController servicesController;
        global::AppSettings settings;
        /// <summary>
        /// Set on a first start or when no licence e-mail is stored. Each menu handler checks it.
        /// </summary>
        bool busy;
        /// <summary>
        /// Set only by the constructor's catch block and read once in MainWindow_Loaded.
        /// </summary>
        bool loadError;

        public MainWindow()
        {
            try
            {
                // The splash thread starts first so the UpdateProgress calls below have a window
                // to drive. Calls that arrive before it is assigned are skipped.
                StartUiThread();
                AppHelper.StartLog();
                AppHelper.EnsureFolders();
                AppHelper.LogInfo(StringResources.Get(-108793707) + FullVersion, this);
                UpdateProgress(1);
                AppHelper.LogInfo(StringResources.Get(-108793684) + FullVersion, this);
                settings = global::AppSettings.GetInstance();
                UpdateProgress(3);

                // The stored language is parsed and applied, then written back as the manager's
                // current language, so the stored value matches the one in use.
                LocalizationManager.GetInstance().Initialize(this, AppHelper.ParseLanguage(settings.GetValue(StringResources.Get(-108802496))));
                LocalizationManager.GetInstance().SetActiveView(this);
                settings.SetValue(StringResources.Get(-108802496), AppHelper.StringType(LocalizationManager.GetInstance().CurrentLanguage));

                UpdateProgress(5);
                servicesController = ServicesController.Controller;
                serviceClient = new ServiceClient();
                localConnection = new LocalBBDDConnection();
                // A backup left by an update is restored once, then deleted.
                IXRIVEX.Auxiliar.Utils.LocalBBDDUtils.LoadBU();

                UpdateProgress(10);
                settings.UpdateHighestVersion(FullVersion);
                _Title = StringResources.Get(-108793792) + FullVersion;
                UpdateProgress(15);
                // Loaded fires after the constructor finishes, so the handler sees the mode and
                // busy flag set further down.
                this.Loaded += MainWindow_Loaded;
                InitializeComponent();
                this.DataContext = this;
                UpdateProgress(20);


                string getSynMode, path, licenciaMAIL, licencia;

                getSynMode = settings.GetValue(StringResources.Get(-108799520));

                UpdateProgress(23);

                string marginValue = settings.GetValue(StringResources.Get(-108799720));
                // An empty value falls back to 15. A non-numeric value makes Convert.ToInt32
                // throw, which jumps to the catch and skips the rest of start-up, including
                // SaveSettings.
                AppHelper.Margin = marginValue != string.Empty ? Convert.ToInt32(marginValue) : 15;

                UpdateProgress(25);

                string paddingValue = settings.GetValue(StringResources.Get(-108799691));
                AppHelper.Padding = paddingValue != string.Empty ? Convert.ToInt32(paddingValue) : 15;

                UpdateProgress(27);

                path = null;

                // With no stored value this is treated as a first start. The current time is
                // stored under this key, the mode is set to offline and busy is set, so Loaded may
                // show the update window.
                if (getSynMode == null || getSynMode.Equals(string.Empty))
                {
                    settings.SetValue(StringResources.Get(-108799520), DateTime.Now.ToString(StringResources.Get(-108798315)));
                    UpdateProgress(29);
                    path = AppHelper.GetMachineId();
                    UpdateProgress(30);
                    settings.SetValue(StringResources.Get(-108799605), StringResources.Get(-108798290));
                    AppHelper.LogInfo("FirstTime On Offline", this);
                    UpdateProgress(38);
                    SetBusy(true);
                }
                else
                {
                    path = AppHelper.GetMachineId();
                    UpdateProgress(29);
                    licenciaMAIL = settings.GetValue(StringResources.Get(-108799490));
                    licencia = settings.GetValue(StringResources.Get(-108799282));
                    UpdateProgress(30);

                    // No licence e-mail gives offline mode plus busy. A failed activation gives
                    // offline mode without busy. A successful activation sets the other mode
                    // value, which Loaded treats as not offline.
                    if (licenciaMAIL == null || licenciaMAIL.Equals(string.Empty))
                    {
                        settings.SetValue(StringResources.Get(-108799605), StringResources.Get(-108798290));
                        AppHelper.LogInfo("No License...", this);
                        SetBusy(true);
                        UpdateProgress(35);
                    }
                    else if (!serviceClient.RequestActivation(licenciaMAIL, path, licencia, 1))
                    {
                        UpdateProgress(35);
                        settings.SetValue(StringResources.Get(-108799605), StringResources.Get(-108798290));
                        AppHelper.LogInfo("Incorrect User Login?" + licenciaMAIL + " Credentials: " + path + " " + licencia, this);
                        UpdateProgress(40);
                    }
                    else
                    {
                        UpdateProgress(35);

                        // The freshly generated token replaces the stored licence only if
                        // VerifyLicense accepts it; otherwise the old value stays.
                        string licenciaSaveFile = AppHelper.NewLicenceToken();
                        UpdateProgress(37);

                        if (serviceClient.VerifyLicense(StringResources.Get(-108803076), licenciaMAIL, path, licencia, licenciaSaveFile))
                        {
                            UpdateProgress(40);
                            settings.SetValue(StringResources.Get(-108799282), licenciaSaveFile);
                        }

                        UpdateProgress(45);

                        settings.SetValue(StringResources.Get(-108799605), StringResources.Get(-108798283));

                        // Only a successful activation hides the status label.
                        StatusLabel.Visibility = Visibility.Hidden;
                        UpdateProgress(48);
                    }
                }
                UpdateProgress(50);

                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                string machineName = System.Environment.MachineName;

                settings.SetValue(StringResources.Get(-108799670), identity.Name.Replace(machineName + "\\", string.Empty));

                UpdateProgress(55);

                // Both branches above set path to the machine id. An inactive id triggers a
                // licence check, and an active one is reported together with the version.
                if (path != null && !path.Equals(string.Empty))
                {
                    if (!serviceClient.IsActive(path))
                    {
                        serviceClient.CheckLicense(StringResources.Get(-108803188), new string[] { path });
                    }
                    else
                    {
                        serviceClient.DispatchRequest(StringResources.Get(-108803188), StringResources.Get(-108803201), new string[] { path, FullVersion });
                    }
                }
                UpdateProgress(60);
                settings.SaveSettings();
                ServicesController.Controller.OrderSizes();
                UpdateProgress(100);

            }
            catch (Exception ex)
            {
                // Whatever step failed, the ones after it never ran. The flag makes Loaded show
                // dialog 33 instead of the offline settings dialog.
                AppHelper.LogInfo(StringResources.Get(-108793798) + ex, this);
                SetLoadError(true);
            }
            // Outside the try block, so the splash closes on both success and failure.
            CloseSplashWindow();

        }

        public bool IsBusy()
        {
            return busy;
        }
        public void SetBusy(bool value)
        {
            busy = value;
        }

        private bool HasLoadError()
        {
            return loadError;
        }
        private void SetLoadError(bool value)
        {
            loadError = value;
        }

        private void ShowUpdateWindow()
        {
            DialogService.ShowTextWindow(FullVersion, this);
        }

        /// <summary>
        /// The flag is computed from whether the stored mode is not offline. The update window is
        /// shown only on first busy start; otherwise busy is cleared, re-enabling the buttons.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The result is stored as text under its own key, and a true result shows a dialog
            // owned by this window.
            bool flagged = serviceClient.ValidateFlag(!settings.GetValue(StringResources.Get(-108799605)).Equals(StringResources.Get(-108798290)), AppHelper.GetMachineId());
            settings.SetValue(StringResources.Get(-108799960), Convert.ToString(flagged));
            if (flagged)
            {
                DialogService.ShowOwnedDialog(Window.GetWindow(this));
            }
            // Needs all three conditions: busy, an empty value under that key, and the service
            // enabling this version. Otherwise busy is cleared.
            if (IsBusy() && settings.GetValue(StringResources.Get(-108799977)) == string.Empty && serviceClient.IsEnabled(FullVersion))
            {
                ShowUpdateWindow();
            }
            else
            {
                SetBusy(false);
            }
            // A load error takes precedence, so at most one of the two dialogs is shown.
            if (HasLoadError())
            {
                DialogService.ShowNumberedDialog(33);
            }
            else if (settings.GetValue(StringResources.Get(-108799605)).Equals(StringResources.Get(-108798290)))
            {
                DialogService.ShowOwnedSettingsDialog(Window.GetWindow(this));
            }
            AdService.RefreshAds();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Calls AppHelper.ExitApplication only if the window was still visible when closed; it is hidden
            // while child windows are open.
            if (Window.GetWindow(this).Visibility == Visibility.Visible)
            {
                AppHelper.ExitApplication();
            }
        }

        /// <summary>
        /// Same prefix stripping as the constructor uses for the stored user name.
        /// </summary>
        public static string GetCurrentUserName()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string machineName = System.Environment.MachineName;
            return identity.Name.Replace(machineName + "\\", string.Empty);
        }

        private void CloseSplashWindow()
        {
            if (screen_Preloader != null)
            {
                // Clearing the field makes a second call do nothing and stops later UpdateProgress
                // calls.
                screen_Preloader.CloseScreen();
                screen_Preloader = null;
            }
        }

        /// <summary>
        /// The splash gets its own STA thread and dispatcher, so it keeps drawing while the
        /// constructor blocks this window's thread. The thread is background so it cannot keep the
        /// process alive.
        /// </summary>
        public void StartUiThread()
        {
            Thread thread = new Thread(ShowSplashWindow);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void ShowSplashWindow()
        {
            try
            {
                // Prevents a second splash if this runs again.
                if (screen_Preloader != null)
                {
                    return;
                }
                screen_Preloader = new SplashScreen();
                screen_Preloader.Show();
                screen_Preloader.Topmost = true;
                // Blocks the splash thread, pumping its messages until that dispatcher shuts down.
                // Exceptions here are swallowed, so a failed splash only disables progress
                // display.
                Dispatcher.Run();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Opens the gallery only when a value is stored under the key checked here and a default
        /// service exists for PrintMode.Instantanea; otherwise it shows dialog 14.
        /// </summary>
        private void Instantanea_Click(object sender, RoutedEventArgs e)
        {
            if (IsBusy())
            {
                DialogService.ShowNumberedDialog(27);    // Modo Offline.
                return;
            }
            if (settings.GetValue(StringResources.Get(-108799586)) != string.Empty && ServicesController.Controller.GetDefaultServices()[PrintMode.Instantanea] != null)
            {
                PhotoGalleryWindow imposicion = new PhotoGalleryWindow(this);
                imposicion.Show();
                Window.GetWindow(this).Hide();
            }
            else
            {
                DialogService.ShowNumberedDialog(14);
            }
        }

        /// <summary>
        /// Same pattern as Instantanea_Click for PrintMode.Lote and BatchWindow, with dialog 15
        /// when the check fails.
        /// </summary>
        private void Lote_Click(object sender, RoutedEventArgs e)
        {
            if (IsBusy())
            {
                DialogService.ShowNumberedDialog(27);    // Modo Offline.
                return;
            }
            if (settings.GetValue(StringResources.Get(-108799576)) != string.Empty && ServicesController.Controller.GetDefaultServices()[PrintMode.Lote] != null)
            {
                BatchWindow batchWindow = new BatchWindow(this);
                batchWindow.Show();
                Window.GetWindow(this).Hide();
            }
            else
            {
                DialogService.ShowNumberedDialog(15);
            }
        }

        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            if (IsBusy())
            {
                DialogService.ShowNumberedDialog(27);    // Modo Offline.
                return;
            }
            OpenSettingsWindow();

        }

        private void Ads_Click(object sender, RoutedEventArgs e)
        {
            if (IsBusy())
            {
                DialogService.ShowNumberedDialog(27);    // Modo Offline.
                return;
            }
            DialogService.ShowListDialog(AdService.FetchAds(string.Empty));
        }

        /// <summary>
        /// Hides this window instead of closing it, so OnClosed does not exit the application. The
        /// new window is returned so callers such as About_Click and the popup can navigate it.
        /// </summary>
        public SettingsWindow OpenSettingsWindow()
        {
            SettingsWindow settingsWindow = new SettingsWindow(this);
            settingsWindow.Show();
            Window.GetWindow(this).Hide();
            return settingsWindow;
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            if (IsBusy())
            {
                DialogService.ShowNumberedDialog(27);    // Modo Offline.
                return;
            }
            OpenSettingsWindow().NavigateToPage(PageKind.About, null);

        }

        /// <summary>
        /// Does nothing while no splash exists, whether the splash thread has not assigned it yet
        /// or it is already closed.
        /// </summary>
        private void UpdateProgress(double value)
        {
            if (screen_Preloader != null)
            {
                screen_Preloader.SetProgress(value);
            }
        }
    }
#pragma warning restore
}
