using System.Windows;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace Obsavio.NetworkAccessClient.Common.UI.View
{
    /// <summary>
    /// Asks for a profile file and its context; after ShowDialog the view model holds FilePath,
    /// IsMachineProfile or IsUserProfile, and HasCanceled.
    /// </summary>
    public partial class VPNProfileFileImportDialog : Window
    {
        public VPNProfileFileImportDialog(VPNProfileFileImportDialogViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
