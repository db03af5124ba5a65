/*
 * Code-behind for a window that only loads its markup; the health tab's view model opens it
 * modally over the main window, with the current HealthModel as its DataContext, so its content
 * comes from bindings to that model.
 */
using System.Windows;
using NLog;
using Microsoft.Win32;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;
using Obsavio.NetworkAccessClient.Common.UI.Commands;
using GalaSoft.MvvmLight;
using MainApp.Models;
using MainApp.Models.Events;
using MainApp.Events;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using MainApp.Constants.Health;
using MainApp.Helpers;
using GalaSoft.MvvmLight.CommandWpf;
using MainApp.Helpers.MessageBuilder;
using System.Windows.Controls;

namespace MainApp.Views.Subviews
{
    /// <summary>
    /// Interaction logic for RulesetInfoDialog.xaml
    /// </summary>
    public partial class RulesetInfoDialog : Window
    {
        public RulesetInfoDialog()
        {
            // Builds the window from its markup, so the named elements and bindings exist only
            // after this call.
            this.InitializeComponent();
        }
    }
}
