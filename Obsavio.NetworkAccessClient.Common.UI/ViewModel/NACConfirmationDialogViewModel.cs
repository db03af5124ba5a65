namespace Obsavio.NetworkAccessClient.Common.UI.ViewModel
{
    /// <summary>
    /// The texts of the client's confirmation dialogs.
    /// </summary>
    public class NACConfirmationDialogViewModel
    {
        public const string ConfirmDeleteWindowTitle = "Delete VPN Profile";
        public const string ConfirmDeleteLocalPopUpMessagePart1 = "Do you want to delete the VPN profile";
        public const string ConfirmDeleteLocalPopUpMessagePart2 = "from this computer?";
        public const string ConfirmDeleteLocalPopUpMessagePart3 = "This profile is managed by your administrator and may be restored with the next policy update.";
    }
}
