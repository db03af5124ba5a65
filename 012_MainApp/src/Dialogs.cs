using System.Windows;
using System.Windows.Controls;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp
{
    /// <summary>
    /// The message dialogs that the app and its tabs show; a null owner shows them on their own.
    /// </summary>
    public static class Dialogs
    {
        public static void ShowErrorMessage(Window owner, string title, string message)
        {
            Show(owner, message, title, MessageBoxImage.Error);
        }

        public static void ShowVPNProfileImportSuccessMessage(Window owner, VPNProfileModel profile)
        {
            Show(owner, Resources.VPNProfileImportSuccessMessage + "\n" + profile.Description, Resources.VPNProfileImportTitle, MessageBoxImage.Information);
        }

        public static void ShowVPNProfileImportFailureMessage(Window owner, bool multiple)
        {
            Show(owner, multiple ? Resources.VPNProfileImportMultiFailureMessage : Resources.VPNProfileImportFailureMessage, Resources.VPNProfileImportTitle, MessageBoxImage.Error);
        }

        /// <summary>
        /// Asks for the master password; null when the user cancels.
        /// </summary>
        public static string AskMasterPassword(Window owner)
        {
            var passwordBox = new PasswordBox { Margin = new Thickness(0, 5, 0, 10), MinWidth = 250 };
            var okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = Resources.ClientAdminPasswordRequired });
            panel.Children.Add(passwordBox);
            panel.Children.Add(okButton);
            var window = new Window
            {
                Title = Resources.ProgramTitle,
                Content = panel,
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            okButton.Click += (sender, e) => window.DialogResult = true;
            window.Loaded += (sender, e) => passwordBox.Focus();
            return window.ShowDialog() == true ? passwordBox.Password : null;
        }

        private static void Show(Window owner, string message, string title, MessageBoxImage image)
        {
            if (owner != null)
                MessageBox.Show(owner, message, title, MessageBoxButton.OK, image);
            else
                MessageBox.Show(message, title, MessageBoxButton.OK, image);
        }
    }
}
