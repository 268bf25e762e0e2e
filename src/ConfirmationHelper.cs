using System.Windows;

/// <summary>
/// Yes/No question over an owner window; DialogService.ConfirmWithYesNo compares the answer with Yes.
/// </summary>
internal static class ConfirmationHelper
{
    public static MessageBoxResult Ask(Window owner, string message)
    {
        return MessageBox.Show(owner, message, string.Empty, MessageBoxButton.YesNo);
    }
}
