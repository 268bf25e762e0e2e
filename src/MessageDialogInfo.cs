using System.Windows;

/// <summary>
/// Numbered message of DialogService: a title and a text shown in a modal message box.
/// </summary>
internal sealed class MessageDialogInfo
{
    private string title;
    private string message;

    public MessageDialogInfo(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void ShowDialog()
    {
        MessageBox.Show(message, title);
    }
}
