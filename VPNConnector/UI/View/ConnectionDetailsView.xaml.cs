using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The connection details page; it asks the service for them each time it is shown.
    /// </summary>
    public partial class ConnectionDetailsView : Page
    {
        public ConnectionDetailsView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((ConnectionDetailsViewModel)DataContext).LoadedCommand.Execute(null);
        }
    }
}
