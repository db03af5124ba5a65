/*
 * Code-behind for the Settings tab. It only builds the controls declared in its XAML; everything
 * the tab does must come from that markup and its data context.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;
using Obsavio.NetworkAccessClient.Common.UI.View;
using Obsavio.NetworkAccessClient.Common.UI;
using Microsoft.Win32;
using NLog;
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.Styling;
using MainApp.ViewModel;

namespace MainApp.Views
{
    /// <summary>
    /// The "Settings" tab page of the main Obsavio Network Access Client window.
    /// </summary>
    public partial class TabSettings : UserControl
    {
        public TabSettings()
        {
            InitializeComponent();
        }
    }
}
