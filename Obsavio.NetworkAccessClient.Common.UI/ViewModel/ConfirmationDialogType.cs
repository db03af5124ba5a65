/*
 * Names the kinds of confirmation dialog; Error is zero, the default value.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    public enum ConfirmationDialogType
    {
        Error,
        Warning,
        Info,
        Success,
    }
}
