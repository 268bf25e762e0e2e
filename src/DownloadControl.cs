/*
 * Downloads an update file in the background and reports progress and the outcome on labels, a
 * progress bar and buttons owned by another view. StartDownload runs Download on a new thread. The
 * web client's progress and completion events are marshalled to the UI thread through the
 * Dispatcher, and the last reported percentage is kept so ShowResult can judge success. A failed
 * attempt flags the control so the next attempt restores the normal bar colour, and
 * OpenDownloadedFile launches the file and closes the application.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using App.Printing;

internal sealed partial class DownloadControl : UserControl
{
    private Label statusLabel;
    private ProgressBar progressBar;
    private Label detailLabel;
    private Button installButton;
    private Button retryButton;
    private double percent;
    private bool failed;
    private ContentPanel panel;
    private string downloadUrl = string.Concat(MainWindow.DefaultLabel, StringResources.Get(-108802137));
    private string downloadPath = string.Concat(AppHelper.AppFolder, StringResources.Get(-108802239));

    public DownloadControl(Label statusLabel, ProgressBar progressBar, Label detailLabel, Button installButton, Button retryButton, ContentPanel panel)
    {
        this.statusLabel = statusLabel;
        this.progressBar = progressBar;
        this.detailLabel = detailLabel;
        this.installButton = installButton;
        this.retryButton = retryButton;
        this.panel = panel;
    }

    public void StartDownload()
    {
        Thread thread = new Thread(new ThreadStart(Download));
        thread.Start();
    }

    private void Download()
    {
        try
        {
            // Set by a previous failed attempt; the bar colour is reset through the Dispatcher
            // because this runs off the UI thread.
            if (failed)
                this.Dispatcher.Invoke(new Action(() => progressBar.Foreground = AppHelper.ProgressBrush));

            // Removing an old copy first means a leftover file cannot pass the size check in
            // ShowResult.
            if (File.Exists(downloadPath))
                File.Delete(downloadPath);

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnDownloadProgressChanged);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(OnDownloadFileCompleted);
                Uri uri = new Uri(downloadUrl);
                client.DownloadFileAsync(uri, downloadPath);
            }
        }
        catch (Exception)
        {
            // Shown as a failed download, so that it can be retried.
            this.Dispatcher.Invoke(new Action(ShowResult));
        }
    }

    private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        this.Dispatcher.Invoke(new Action(ShowResult));
    }

    /// <summary>
    /// Each event gets its own ProgressState, so every queued update shows the percentage of its
    /// own event rather than a later one; 42 shows as 42%.
    /// </summary>
    private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        ProgressState state = new ProgressState();
        state.OwnerControl = this;
        percent = e.ProgressPercentage;
        state.Percent = e.ProgressPercentage;
        this.Dispatcher.Invoke(new Action(state.UpdateProgress));
    }

    internal void OpenDownloadedFile()
    {
        DialogService.ShowNumberedDialog(10);
        // The local configuration is kept outside the application folder while the installer runs.
        IXRIVEX.Auxiliar.Utils.LocalBBDDUtils.CreateBU();
        Process.Start(downloadPath);
        // Defaults are written before exit so they are persisted for the next start.
        AppSettings.GetInstance().WriteDefaults();
        AppHelper.ExitApplication();
    }

    private void ShowResult()
    {
        // Success needs all three: the last progress event reported 100, the file exists, and it
        // is not empty. Anything else counts as a failure, turns the bar to the error brush and
        // enables retry.
        if (percent == 100d && File.Exists(downloadPath) && new FileInfo(downloadPath).Length > 0L)
        {
            statusLabel.Content = LocalizationManager.GetInstance().Translate(StringResources.Get(-108802222));
            installButton.Visibility = Visibility.Visible;
            installButton.IsEnabled = true;
            panel.Visibility = Visibility.Visible;
            return;
        }

        failed = true;
        statusLabel.Content = LocalizationManager.GetInstance().Translate(StringResources.Get(-108802186));
        progressBar.Foreground = AppHelper.ErrorBrush;
        retryButton.IsEnabled = true;
    }

    private sealed partial class ProgressState
    {
        public DownloadControl OwnerControl;
        public int Percent;

        internal void UpdateProgress()
        {
            OwnerControl.progressBar.Value = Percent;
            OwnerControl.detailLabel.Content = Percent + "%";
        }
    }
}
