/*
 * Opens the application's dialogs and windows from static helpers. Numbered message dialogs are
 * built from a pair of string-resource ids. StringResources turns each id into a resource key, and
 * LocalizationManager turns that key into display text, so the text depends on the language
 * dictionary loaded at the time of the call. The other helpers create a specific window, set its
 * owner where one is passed, and show it either modally, blocking until it closes, or modelessly,
 * returning at once.
 */
using System.Collections.Generic;
using System.Windows;
using App.Printing;

internal sealed class DialogService
{
    public DialogService()
    {
    }

    /// <summary>
    /// Maps each dialog number to a title id and a message id, and several numbers share a title.
    /// Numbers 3 to 7 and anything above 33 have no case, so only the listed numbers produce a
    /// dialog.
    /// </summary>
    public static void ShowNumberedDialog(int number)
    {
        MessageDialogInfo dialog = null;
        switch (number)
        {
            case 0:
                dialog = Create(-108800270, -108800378);
                break;
            case 1:
                dialog = Create(-108800270, -108800367);
                break;
            case 2:
                dialog = Create(-108800270, -108800342);
                break;
            case 8:
                dialog = Create(-108800441, -108800432);
                break;
            case 9:
                dialog = Create(-108800441, -108800405);
                break;
            case 10:
                dialog = Create(-108800511, -108800484);
                break;
            case 11:
                dialog = Create(-108800458, -108800064);
                break;
            case 12:
                dialog = Create(-108800270, -108800027);
                break;
            case 13:
                dialog = Create(-108800008, -108800120);
                break;
            case 14:
                dialog = Create(-108800104, -108800074);
                break;
            case 15:
                dialog = Create(-108800104, -108800181);
                break;
            case 16:
                dialog = Create(-108800155, -108800151);
                break;
            case 17:
                dialog = Create(-108800155, -108800255);
                break;
            case 18:
                dialog = Create(-108800155, -108800230);
                break;
            case 19:
                // Numbers 19 and 28 show their message with an empty title.
                dialog = new MessageDialogInfo(string.Empty, Translate(-108800216));
                break;
            case 20:
                dialog = Create(-108800155, -108803889);
                break;
            case 21:
                dialog = Create(-108800155, -108803870);
                break;
            case 22:
                dialog = Create(-108800155, -108803966);
                break;
            case 23:
                dialog = Create(-108800155, -108803941);
                break;
            case 24:
                dialog = Create(-108800155, -108803908);
                break;
            case 25:
                dialog = Create(-108800270, -108804011);
                break;
            case 26:
                dialog = Create(-108800270, -108803988);
                break;
            case 27:
                dialog = Create(-108800270, -108804095);
                break;
            case 28:
                dialog = new MessageDialogInfo(string.Empty, Translate(-108804057));
                break;
            case 29:
                dialog = Create(-108800155, -108804041);
                break;
            case 30:
                dialog = Create(-108800270, -108803634);
                break;
            case 31:
                dialog = Create(-108800270, -108803623);
                break;
            case 32:
                dialog = Create(-108800270, -108803595);
                break;
            case 33:
                dialog = Create(-108800270, -108803697);
                break;
        }
        dialog.ShowDialog();
    }

    private static MessageDialogInfo Create(int titleId, int messageId)
    {
        return new MessageDialogInfo(Translate(titleId), Translate(messageId));
    }

    /// <summary>
    /// Looks the id up in StringResources to get a resource key, then asks LocalizationManager for
    /// the translated text; before LocalizationManager has a window this yields an empty string.
    /// </summary>
    private static string Translate(int id)
    {
        return LocalizationManager.GetInstance().Translate(StringResources.Get(id));
    }

    /// <summary>
    /// Modal: ShowDialog blocks the caller until the window closes, and Owner keeps it above the
    /// given window.
    /// </summary>
    public static void ShowOwnedDialog(Window owner)
    {
        new ConfirmWindow() { Owner = owner }.ShowDialog();
    }

    public static void ShowOwnedSettingsDialog(Window owner)
    {
        new PopupWindow() { Owner = owner }.ShowDialog();
    }

    public static void ShowDialogWithOwner(int number, Window owner)
    {
    }

    /// <summary>
    /// Uses Show rather than ShowDialog, so the window stays open alongside its owner and the call
    /// returns immediately.
    /// </summary>
    internal static void ShowTextWindow(string text, MainWindow owner)
    {
        new UpdateWindow(text) { Owner = owner }.Show();
    }

    internal static void ShowPlainDialog()
    {
        InfoWindow2 window = new InfoWindow2();
        window.ShowDialog();
    }

    internal static void ShowListDialog(List<TitledImage> items)
    {
        ListDialog dialog = new ListDialog(items);
        dialog.ShowDialog();
    }

    /// <summary>
    /// Modeless and without an owner, so the window is independent of any other.
    /// </summary>
    public static void ShowMessageWindow(string content)
    {
        HtmlViewWindow window = new HtmlViewWindow(content);
        window.Show();
    }

    /// <summary>
    /// True only when the helper reports Yes; any other result gives false.
    /// </summary>
    public static bool ConfirmWithYesNo(Window owner, string message)
    {
        return MessageBoxResult.Yes == ConfirmationHelper.Ask(owner, message);
    }

    /// <summary>
    /// The owner goes both to the constructor and to Owner, and the window is shown modally.
    /// </summary>
    internal static void ShowDialogForMode(Window owner, PrintMode mode)
    {
        new RunChoiceWindow(owner, mode) { Owner = owner }.ShowDialog();
    }

    internal static void ShowAlertDialog(Window owner, string text)
    {
        new MessageWindow(text) { Owner = owner }.ShowDialog();
    }
}
