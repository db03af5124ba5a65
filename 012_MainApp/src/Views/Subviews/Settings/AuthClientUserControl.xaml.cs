using System.Windows.Controls;

namespace MainApp.Views.Subviews.Settings
{
    /// <summary>
    /// Interaction logic for AuthClientUserControl.xaml
    /// </summary>
    public partial class AuthClientUserControl : UserControl
    {
        public AuthClientUserControl()
        {
            InitializeComponent();
        }
    }
}
