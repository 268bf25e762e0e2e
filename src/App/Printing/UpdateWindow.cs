/*
 * A window shows the current version passed in and the new version read from settings, bound
 * through its DataContext. Start reveals the progress controls, disables itself and hands those
 * controls to a DownloadControl, which starts downloading. Install then swaps its own button for a
 * help panel and opens the downloaded file. It relies on the downloader created by Start.
 */
namespace App.Printing {
	/// <summary>
	/// Lógica de interacción para UpdateWindow.xaml
	/// </summary>
	public sealed partial class UpdateWindow : System.Windows.Window {
		private string currentVersion;
		private string newVersion;
		private AppSettings settings = AppSettings.GetInstance();
		private DownloadControl downloader;
		public UpdateWindow(string current) {
			this.Current_v = current;
			// Both versions are set before DataContext is assigned. The properties raise no change
			// notification, so the bindings see only these values.
			this.New_v = this.settings.GetValue(StringResources.Get(-108799628));
			this.InitializeComponent();
			this.DataContext = this;
			// Disabled at construction. The button is handed to the DownloadControl in
			// OnStartClick.
			this.installButton.IsEnabled = false;
		}
		public string Current_v {
			get {
				return this.currentVersion;
			}
			set {
				this.currentVersion = value;
			}
		}
		public string New_v {
			get {
				return this.newVersion;
			}
			set {
				this.newVersion = value;
			}
		}
		private void OnStartClick(object sender, System.Windows.RoutedEventArgs e) {
			this.statusLabel.Visibility = System.Windows.Visibility.Visible;
			this.progressBar.Visibility = System.Windows.Visibility.Visible;
			this.percentLabel.Visibility = System.Windows.Visibility.Visible;
			this.startButton.IsEnabled = false;
			this.downloader = new DownloadControl(this.statusLabel, this.progressBar, this.percentLabel, this.installButton, this.startButton, this.statusIndicator);
			this.downloader.StartDownload();
			AppHelper.LogInfo(StringResources.Get(-108794515), this);
		}
		private void OnInstallClick(object sender, System.Windows.RoutedEventArgs e) {
			try {
				// Invoke runs the panel swap synchronously on the UI thread before the file is
				// opened.
				this.Dispatcher.Invoke(this.ShowHelpPanel);
				AppHelper.LogInfo(StringResources.Get(-108794611), this);
				this.downloader.OpenDownloadedFile();
				AppHelper.LogInfo(StringResources.Get(-108794584), this);
			} catch (System.Exception ex) {
				// Any exception from the swap or from opening the file shows dialog 24 and is
				// logged rather than propagated.
				DialogService.ShowNumberedDialog(24);
				AppHelper.LogError(typeof(UpdateWindow), StringResources.Get(-108794957), ex);
			}
		}
		private void ShowHelpPanel() {
			this.installButton.Visibility = System.Windows.Visibility.Collapsed;
			this.helpPanel.Visibility = System.Windows.Visibility.Visible;
		}
	}
}
