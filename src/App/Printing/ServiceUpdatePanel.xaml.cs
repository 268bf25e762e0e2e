/*
 * Update panel that shows the equipment name, the running version and the version stored in
 * settings. It lets the user start a download through DownloadControl and then open the downloaded
 * file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIVEX.Auxiliar.Controllers;

namespace App.Printing
{
	/// <summary>
	/// Lógica de interacción para ServiceUpdatePanel.xaml
	/// </summary>
	public sealed partial class ServiceUpdatePanel : UserControl
	{
		private LocalBBDDConnection localConnection = new LocalBBDDConnection();

		private string currentVersion;

		private string equipment;

		private string newVersion;

		private DownloadControl downloadControl;

		private AppSettings settings = AppSettings.GetInstance();

		public string Current_v
		{
			get
			{
				return currentVersion;
			}
			set
			{
				currentVersion = value;
			}
		}

		public string Equipo
		{
			get
			{
				return equipment;
			}
			set
			{
				equipment = value;
			}
		}

		public string New_v
		{
			get
			{
				return newVersion;
			}
			set
			{
				newVersion = value;
			}
		}

		public ServiceUpdatePanel()
		{
			// The bound values are set before InitializeComponent and DataContext, so the bindings
			// read them on first load.
			Equipo = AppHelper.GetEquipmentName();
			Current_v = MainWindow.FullVersion;
			New_v = settings.GetValue(StringResources.Get(-108799628));
			InitializeComponent();
			base.DataContext = this;
			try
			{
				retryButton.IsEnabled = false;
				// The start button is enabled from a settings string. Text that is not a boolean
				// throws FormatException, which is logged and leaves the button disabled.
				startButton.IsEnabled = Convert.ToBoolean(settings.GetValue(StringResources.Get(-108799960)));
			}
			catch (Exception e)
			{
				AppHelper.LogError(this, StringResources.Get(-108795006), e);
				startButton.IsEnabled = false;
			}
		}

		private void OnStartClick(object sender, RoutedEventArgs e)
		{
			statusLabel.Visibility = Visibility.Visible;
			progressBar.Visibility = Visibility.Visible;
			messageLabel.Visibility = Visibility.Visible;
			startButton.IsEnabled = false;
			downloadControl = new DownloadControl(statusLabel, progressBar, messageLabel, retryButton, startButton, statusIndicator);
			downloadControl.StartDownload();
		}

		private void OnRetryClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Dispatcher.Invoke runs the overlay change synchronously before the file is
				// opened. If no download was started, downloadControl is null; the resulting
				// exception is caught, a numbered dialog is shown and the error is logged.
				base.Dispatcher.Invoke(ShowLoadingOverlay);
				downloadControl.OpenDownloadedFile();
			}
			catch (Exception ex)
			{
				DialogService.ShowNumberedDialog(24);
				AppHelper.LogError(typeof(ServiceUpdatePanel), StringResources.Get(-108794957), ex);
			}
		}

		private void ShowLoadingOverlay()
		{
			retryButton.Visibility = Visibility.Hidden;
			loadingOverlay.Visibility = Visibility.Visible;
		}
	}
}
