using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// Picks a virtual WAN, its gateways or sites and the context, and imports their profiles;
    /// the view model's HasCanceled is false when they were imported.
    /// </summary>
    public partial class VPNProfileCloudServiceImportDialog : Window
    {
        public VPNProfileCloudServiceImportDialog(VPNProfileCloudServiceImportDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private VPNProfileCloudServiceImportDialogViewModel ViewModel => (VPNProfileCloudServiceImportDialogViewModel)DataContext;

        private void GatewayListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectedGateways.Clear();
            ViewModel.SelectedGateways.AddRange(GatewayListBox.SelectedItems.Cast<GatewayEntryModel>());
        }

        private void SiteListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectedSites.Clear();
            ViewModel.SelectedSites.AddRange(SiteListBox.SelectedItems.Cast<SiteEntryModel>());
        }
    }
}
