using System.Windows;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// Asks whether the chosen cloud profiles are imported; the view model's Result is OK when
    /// they are.
    /// </summary>
    public partial class VPNProfileCloudServiceImportConfirmationDialog : Window
    {
        public VPNProfileCloudServiceImportConfirmationDialog(VPNProfileCloudServiceImportConfirmationDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
