/*
 * Confirms a print run for the window that opened it. The constructor stores the mode and casts
 * the owner to that mode's window: a PhotoGalleryWindow for Instantanea, a BatchWindow for Lote.
 * An owner of another type makes the cast throw. Run writes the session's layout file, then hands
 * the session's items to a PrintDispatcher. On success the owning window's ReturnToMenu runs;
 * otherwise a numbered dialog is shown.
 */
using System.Windows;

namespace App.Printing
{
    public sealed partial class RunChoiceWindow : System.Windows.Window
    {
        private PrintMode runMode;
        private PhotoGalleryWindow immediateRunner;
        private BatchWindow batchRunner;

        public RunChoiceWindow(System.Windows.Window owner, PrintMode mode)
        {
            SetRunMode(mode);
            // A mode other than these two leaves both runners null.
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
            // The layout file is written before dispatch, whether or not the dispatch succeeds.
            LayoutStore.GetInstance().WriteLayoutFile(AppHelper.Session);
            switch (GetRunMode())
            {
                case PrintMode.Instantanea:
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
                    // Lote dispatches the session's pages, while Instantanea above dispatches its
                    // resources.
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
            // The log entry is written after either outcome, and also for a mode that matches
            // neither case.
            AppHelper.LogInfo(StringResources.Get(-108796728), this);
        }
    }
}
