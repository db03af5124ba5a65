using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The status page: the connection's state, disconnect or cancel, and retry after an error.
    /// </summary>
    public partial class VPNStatusView : Page
    {
        public VPNStatusView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((VPNStatusViewModel)DataContext).LoadedCommand.Execute(null);
        }
    }
}
