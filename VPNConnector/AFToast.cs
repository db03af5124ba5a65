using Obsavio.NetworkAccessClient.Common.Styling.Languages;

namespace VPNConnector
{
    /// <summary>
    /// The toast that tells of a failure of the application itself.
    /// </summary>
    public static class AFToast
    {
        public static void ShowErrorMessage()
        {
            ToastNotifications.Show(ToastNotifications.ToastType.Error, Resources.VPNConnectorWindowTitle);
        }
    }
}
