using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The welcome page, shown while no profile is set up.
    /// </summary>
    public partial class WelcomeView : Page
    {
        public WelcomeView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((WelcomeViewModel)DataContext).LoadedCommand.Execute(null);
        }
    }
}
