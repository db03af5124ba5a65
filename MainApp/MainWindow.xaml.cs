/*
 * Main window that, besides building its XAML, listens for ConnectProfileMessage sent by another
 * start of the app. It turns that message's wParam into a ConnectToProfileById message. Closing is
 * handed to MainViewModel's ClosingWindowCommand with the CancelEventArgs, which that command can
 * use to cancel.
 */
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using MainApp.Common.Helpers;
using MainApp.Messages;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace MainApp
{
    /// <summary>
    /// The main ACL application window.
    /// </summary>
    public partial class MainWindow : ObsavioWindow
    {
        /// <summary>
        /// Another start of the app (a shortcut) sends it with the signed ID of the profile to
        /// connect (LocalConfiguration.GetSignedProfileId).
        /// </summary>
        public const int ConnectProfileMessage = 1025;

        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook is added once the window handle exists. App's EnsureHandle call makes this
            // happen before the window is shown.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only this message is marked handled. Every other message still reaches WPF's own
            // processing.
            if (msg == ConnectProfileMessage)
            {
                // wParam carries the signed profile ID that the sending start passed in.
                ClientMessaging.SendMessage(new ConnectToProfileById { Id = wParam.ToInt32() });
                handled = true;
            }
            return IntPtr.Zero;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        void ObsavioNAC_Closing(object sender, CancelEventArgs e)
        {
            ((MainApp.ViewModel.MainViewModel)DataContext).ClosingWindowCommand.Execute(e);
        }
    }
}
