using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using System.Windows;
using System.Windows.Threading;

namespace VPNConnector
{
    /// <summary>
    /// ToastNotification: Defines the different types of ToastNotifications that can be handled by this system.                                   
    /// </summary>  
    public class ToastNotifications
    {
    }
}
