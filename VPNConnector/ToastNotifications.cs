using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using System;
using System.Windows;
using System.Windows.Threading;

namespace VPNConnector
{
    /// <summary>
    /// ToastNotification: Defines the different types of ToastNotifications that can be handled by this system.                                   
    /// </summary>  
    public class ToastNotifications
    {
        public enum ToastType
        {
            Info,
            Warning,
            Error,
        }

        /// <summary>
        /// Shows text in a balloon of the tray icon; callable from any thread.
        /// </summary>
        public static void Show(ToastType type, string text)
        {
            if (Application.Current == null)
                return;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (App.TrayIcon == null || string.IsNullOrEmpty(text))
                    return;

                System.Windows.Forms.ToolTipIcon icon = type == ToastType.Error ? System.Windows.Forms.ToolTipIcon.Error
                    : type == ToastType.Warning ? System.Windows.Forms.ToolTipIcon.Warning : System.Windows.Forms.ToolTipIcon.Info;
                App.TrayIcon.ShowBalloonTip(5000, type == ToastType.Error ? Resources.ErrorTitle : Resources.InfoTitle, text, icon);
            }));
        }
    }
}
