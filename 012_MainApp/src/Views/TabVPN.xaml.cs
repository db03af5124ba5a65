using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows.Interop;
using MainApp.ViewModel;
using NLog;
using System.Windows;
using GalaSoft.MvvmLight;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.ComponentModel;
using Obsavio.NetworkAccessClient.Common.UI.View;
using System.Windows.Input;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using System.Runtime.CompilerServices;
using System.Runtime.Caching;



namespace MainApp.Views
{
    /// <summary>
    /// The "VPN" tab page of the main Obsavio Network Access Client window.
    /// </summary>
    public partial class TabVPN : UserControl
    {
        GridViewColumnHeader _lastHeaderClicked = null;
        ListSortDirection _lastDirection = ListSortDirection.Ascending;
        ObjectCache cache = MemoryCache.Default;

        public TabVPN()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 'Add' button handler.
        /// </summary>
        void ButtonNewProfile_Click(object sender, RoutedEventArgs e)
        {
        }

        void ProfileSorting()
        {
        }

        void ButtonRowMenu_Click(object sender, RoutedEventArgs e)
        {
        }

        void ItemsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        void ButtonConn_Click(object sender, RoutedEventArgs e)
        {
        }

        void ButtonDiscon_Click(object sender, RoutedEventArgs e)
        {
        }

        void ItemsListView_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        void ChangeConnDisconToggleButtonState()
        {
        }

        internal static VPNProfileSortType ParseSortType(string tag)
        {
            {
                return VPNProfileSortType.Description;
            }
        }

        internal static String GetSortTypeName(VPNProfileSortType type)
        {
            {
                return @"Description";
            }
        }

        /// <summary>
        /// Map ListSortDirection to VPNProfileSortOrder.
        /// </summary>
        internal static VPNProfileSortOrder ToProfileSortOrder(ListSortDirection direction)
        {
            {
                return VPNProfileSortOrder.Ascending;
            }
        }

        /// <summary>
        /// Map VPNProfileSortOrder to ListSortDirection.
        /// </summary>
        internal static ListSortDirection ToListSortDirection(VPNProfileSortOrder order)
        {
            {
                return ListSortDirection.Ascending;
            }
        }
    }
}
