using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Message = MainApp.Helpers.MessageBuilder.Message;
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

        /// <summary>
        /// A message to the user (its text is the app's resource of its id, formatted with its
        /// values) with its buttons: a button runs its own action, the others the approved one.
        /// Messages without an id are events, not shown.
        /// </summary>
        public static void ShowMessage(Message message)
        {
            if (message.Id == null)
                return;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = string.Format((string)Application.Current.FindResource(message.Id), message.Args), TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(buttons);
            var window = new Window { Title = Resources.ProgramTitle, Content = panel, Owner = Application.Current.MainWindow, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            foreach (string id in message.Buttons)
            {
                var button = new Button { Content = Application.Current.FindResource(id), IsDefault = id == message.DefaultButton, MinWidth = 75, Margin = new Thickness(8, 0, 0, 0) };
                button.Click += (sender, e) =>
                {
                    window.Close();
                    (message.SecondaryActions.TryGetValue(id, out Action action) ? action : message.ApprovedAction)?.Invoke();
                };
                buttons.Children.Add(button);
            }
            window.ShowDialog();
        }

        /// <summary>
        /// A small window at the screen's lower right that closes after the toast's time, or with
        /// its button.
        /// </summary>
        public static void ShowToast(ShowToastMessage toast)
        {
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = toast.Title, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = toast.Content, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 });
            var window = new Window { Content = panel, WindowStyle = WindowStyle.ToolWindow, Topmost = true, ShowActivated = false, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            if (toast.Init == NACToast.INIT.DISMISSWITHBUTTON)
            {
                var close = new Button { Content = "OK", MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0) };
                close.Click += (sender, e) => window.Close();
                panel.Children.Add(close);
            }
            else
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(toast.Duration) };
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    window.Close();
                };
                timer.Start();
            }
            window.Loaded += (sender, e) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
            };
            window.Show();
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
