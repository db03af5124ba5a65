using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MainApp.ViewModel.TabSettings;

namespace MainApp.Views.Subviews.Settings
{
    /// <summary>
    /// Interaction logic for AuthClientUserControl.xaml
    /// </summary>
    public partial class AuthClientUserControl : UserControl
    {
        public AuthClientUserControl()
        {
            InitializeComponent();
        }

        // The box keeps what is typed; leaving it or Enter hands the text to the view model and
        // stores it (the Save button takes the focus, so it stores through leaving the box too).
        private void AuthClientUrl_LostFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
            ((TabSettingsAuthClientViewModel)DataContext).SaveAuthClientUrlCommand.Execute(null);
        }

        private void AuthClientUrl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                AuthClientUrl_LostFocus(sender, e);
            }
        }
    }
}
