/*
 * Code-behind for the Health tab. It builds the tab's XAML controls and then asks
 * RichTextBoxHelper to give the WelcomeText box a minimum of 25 lines of text. No other behaviour
 * is added here.
 */
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.UI.View;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;
using Obsavio.NetworkAccessClient.Common.Styling;
using MainApp.ViewModel;
using Obsavio.NetworkAccessClient.Common.Helpers;
using NLog;
using System.Windows.Media.Animation;

namespace MainApp.Views
{
    /// <summary>
    /// The "Health" tab page of the main Obsavio Network Access Client window.
    /// </summary>
    public partial class TabHealth : UserControl
    {
        public TabHealth()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because WelcomeText exists only once the XAML has
            // been loaded.
            RichTextBoxHelper.SetMinimumLinesOfText(WelcomeText, 25);
        }
    }
}
