using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The password change page; the passwords reach the view model as SecureStrings from here.
    /// </summary>
    public partial class PasswordChangeView : Page
    {
        public PasswordChangeView()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChangeViewModel viewModel = (PasswordChangeViewModel)DataContext;
            viewModel.OldPassword = OldPasswordBox.SecurePassword;
            viewModel.NewPassword = NewPasswordBox.SecurePassword;
            viewModel.ConfirmPassword = ConfirmPasswordBox.SecurePassword;
        }
    }
}
