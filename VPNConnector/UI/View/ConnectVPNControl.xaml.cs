using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The connect form of the connect pages: the profile, its credentials, connect. The
    /// passwords reach the view model as SecureStrings from here.
    /// </summary>
    public partial class ConnectVPNControl : UserControl
    {
        public ConnectVPNControl()
        {
            InitializeComponent();
        }

        private ConnectVPNViewModel ViewModel => (ConnectVPNViewModel)DataContext;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel.LoadedCommand.Execute(null);
        }

        private void OnProfileSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.ProfileMainSelectionChangedCommand.Execute(null);
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.UserPassword = UserPasswordBox.SecurePassword;
            ViewModel.CertOrLicPassword = CertOrLicPasswordBox.SecurePassword;
            ViewModel.OneTimePassword = OneTimePasswordBox.SecurePassword;
        }
    }
}
