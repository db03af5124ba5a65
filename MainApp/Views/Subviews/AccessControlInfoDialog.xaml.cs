/*
 * Dialog for access control information whose code-behind does nothing beyond closing itself when
 * its OK button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace MainApp.Views.Subviews
{
    /// <summary>
    /// Interaction logic for AccessControlInfoDialog.xaml
    /// </summary>
    public partial class AccessControlInfoDialog : Window
    {
        public AccessControlInfoDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
