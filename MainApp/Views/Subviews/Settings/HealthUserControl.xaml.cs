/*
 * Code-behind for the health settings control. Its constructor only loads the XAML content through
 * InitializeComponent.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.Views.Subviews.Settings
{
    /// <summary>
    /// Interaction logic for HealthUserControl.xaml
    /// </summary>
    public partial class HealthUserControl : UserControl
    {
        public HealthUserControl()
        {
            this.InitializeComponent();
        }
    }
}
