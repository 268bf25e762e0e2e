/*
 * Confirmation window that logs when it opens and, on confirm, has its owner open the settings
 * window on the live test page. The owner must be a MainWindow, or the cast throws.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Printing
{
	/// <summary>
	/// Lógica de interacción para ConfirmWindow.xaml
	/// </summary>
	public sealed partial class ConfirmWindow : Window
	{
		public ConfirmWindow()
		{
			InitializeComponent();
			AppHelper.LogInfo(StringResources.Get(-108794378), this);
		}

		private void OnConfirmClick(object sender, RoutedEventArgs e)
		{
			AppHelper.LogInfo(StringResources.Get(-108794487), this);
			((MainWindow)base.Owner).OpenSettingsWindow().NavigateToPage(PageKind.LiveTest, null);
		}
	}
}
