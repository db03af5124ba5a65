using System.Windows;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// Asks whether a profile is deleted; after ShowDialog the view model holds the answer (Result)
    /// and whether its remembered credentials go too (DeleteCredentialsChecked).
    /// </summary>
    public partial class VPNProfileDeletionConfirmationDialog : Window
    {
        public VPNProfileDeletionConfirmationDialog(VPNProfileDeletionConfirmationDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
