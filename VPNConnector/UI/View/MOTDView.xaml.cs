using System.Windows;
using System.Windows.Controls;
using VPNConnector.ViewModel;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The message of the day, shown in a window of its own over the main window.
    /// </summary>
    public partial class MOTDView : Page
    {
        public MOTDView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes the message's window and lets the view model bring the main window's page back.
        /// </summary>
        private void OnClose(object sender, RoutedEventArgs e)
        {
            ((MOTDViewModel)DataContext).CloseCommand.Execute(null);
            Window.GetWindow(this)?.Close();
        }
    }
}
