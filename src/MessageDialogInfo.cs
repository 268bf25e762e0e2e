internal sealed class MessageDialogInfo
{
}
