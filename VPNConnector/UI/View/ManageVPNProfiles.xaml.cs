using System;
using System.Windows;
using System.Windows.Controls;
using VPNConnector.Source;

namespace VPNConnector.UI.View
{
    /// <summary>
    /// The profile management page: the profiles of the store and their import from the cloud
    /// service.
    /// </summary>
    public partial class ManageVPNProfiles : Page
    {
        public ManageVPNProfiles()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ProfileList.ItemsSource = App.VPNProfileProvider.GetAllProfiles();
        }

        /// <summary>
        /// After an import the connect page lists the new profiles.
        /// </summary>
        private void OnImportFromCloud(object sender, RoutedEventArgs e)
        {
            if (new CGWProfileImportHelper().OpenWindow() != null)
            {
                FrameNavigationService.GetInstance().NavigateToPage(new Uri("/UI/View/ConnectorView.xaml", UriKind.Relative));
            }
        }
    }
}
