using System;
using System.Windows;

namespace App.Printing
{
    /// <summary>
    /// Start-up splash. MainWindow creates it on its own STA thread and runs that thread's
    /// dispatcher loop; the methods below are called from the main thread, so they go through this
    /// window's Dispatcher.
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows start-up progress, from 0 to 100.
        /// </summary>
        public void SetProgress(double value)
        {
            Dispatcher.Invoke(new Action(() => progressBar.Value = value));
        }

        /// <summary>
        /// Closes the window and ends the dispatcher loop of its thread.
        /// </summary>
        public void CloseScreen()
        {
            Dispatcher.Invoke(new Action(Close));
            Dispatcher.InvokeShutdown();
        }
    }
}
