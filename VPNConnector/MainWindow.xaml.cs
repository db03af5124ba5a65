using System;
using System.ComponentModel;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.Config;

namespace VPNConnector
{
    /// <summary>
    /// The connector's window: the menu of MainViewModel and the frame that FrameNavigationService
    /// navigates.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The message that a second start sends (App.Main) with a profile id in wParam.
        /// </summary>
        internal const int WM_SHOW_VPN_CONNECTOR = 1025;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing hides the window to the tray; the tray menu's exit ends the application, and
        /// its shutdown ignores the cancel.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        /// <summary>
        /// Window hook of message 1025: the sign of the id gives the context (negative is Machine),
        /// zero no profile; the window then shows the connect page with that profile.
        /// </summary>
        internal IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SHOW_VPN_CONNECTOR)
            {
                int profileId = wParam.ToInt32();
                App.ShowVPNConnector(profileId == 0 ? null
                    : Tuple.Create(profileId < 0 ? VPNProfileContext.Machine : VPNProfileContext.User, Math.Abs(profileId)));
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
