using System.Windows.Controls;

namespace MainApp.Views.Subviews.Settings
{
    /// <summary>
    /// Interaction logic for VPNUserControl.xaml
    /// </summary>
    public partial class VPNUserControl : UserControl
    {
        public VPNUserControl()
        {
            this.InitializeComponent();
        }
    }
}
