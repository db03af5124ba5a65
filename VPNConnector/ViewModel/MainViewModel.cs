/*
 * Drives the main window's frame: its commands and public methods pick a page by relative URI and
 * send the injected IFrameNavigationService to it. Menu commands open the profile manager, the
 * connection details, the start page or the password change. While a connection is up or coming
 * up, the status page opens in place of the password change. The Switch and OpenConnector methods
 * let callers such as ConnectVPNViewModel move between the connect, status and welcome pages, hand
 * the connect form a profile, or show the message of the day over the connector page.
 * EnableChangePasswordTabItem is set by ConnectVPNViewModel on each selection and, unlike
 * DisplayPage, raises its change event.
 */
using Obsavio.NetworkAccessClient.Common.UI;
using VPNConnector.Source;
using VPNConnector.UI.View;
using System;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight;
using System.Windows.Controls;
using System.Windows;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Helpers;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;

namespace VPNConnector.ViewModel
{
    public class MainViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        IFrameNavigationService frameNavigationService;
        public RelayCommand SettingsClick { get; private set; }

        public RelayCommand ManageProfilesCommand { get; private set; }
        public RelayCommand ClientDetailsCommand { get; private set; }
        public RelayCommand ChangePasswordCommand { get; private set; }
        Page displayPage;

        public delegate void SettingsMenuClick();
        public event SettingsMenuClick settingsMenuClick;

        /// <summary>
        /// Hidden until a selected profile asks for credentials.
        /// </summary>
        Visibility enableChangePasswordTabItem = Visibility.Hidden;
        void SettingsCommandMethod()
        {

        }

        public MainViewModel(IFrameNavigationService navigationService)
        {
            // Settings and OpenStartPage both go to the start page through OpenFromTemplate.
            SettingsClick = new RelayCommand(OpenFromTemplate);
            ManageProfilesCommand = new RelayCommand(ManageVPNProfilesCommandMethod, () => { return true; });
            ClientDetailsCommand = new RelayCommand(ConnectionDetailsCommandMethod, () => { return true; });
            ChangePasswordCommand = new RelayCommand(ChangePasswordCommandMethod, () => { return true; });
            frameNavigationService = navigationService;
        }

        private void ManageVPNProfilesCommandMethod()
        {
            frameNavigationService.NavigateToPage(new Uri("/UI/View/ManageVPNProfiles.xaml", UriKind.Relative));
        }

        private void ConnectionDetailsCommandMethod()
        {
            frameNavigationService.NavigateToPage(new Uri("/UI/View/ConnectionDetailsView.xaml", UriKind.Relative));
        }

        private void ChangePasswordCommandMethod()
        {
            Uri targetUri;
            if ((App.VPNStatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connected)
                    || (App.VPNStatusProvider.Status.ConnectState == VPNServiceStatusConnectState.Connecting))
            {
                targetUri = new Uri("/UI/View/VPNStatusView.xaml", UriKind.Relative);
            }
            else
            {
                targetUri = new Uri("/UI/View/PasswordChangeView.xaml", UriKind.Relative);
            }

            // The password page names the profile whose password it changes: the store's active one.
            PasswordChangeViewModel passwordChangeViewModel = frameNavigationService.NavigateToPage(targetUri).DataContext as PasswordChangeViewModel;
            // The as-cast gives null for a page whose DataContext is of another type, and the name
            // is then not set.
            if (passwordChangeViewModel != null)
            {
                // With no current profile the name is set to null.
                passwordChangeViewModel.VPNProfileName = App.VPNProfileStore.GetCurrentProfile()?.Description;
            }
        }

        /// <summary>
        /// A profileId of -1 makes SetSelectedProfile rebuild the list and select the store's
        /// current profile; any other id is looked up together with the context.
        /// </summary>
        public void OpenConnectorPageWithCurrentProfile(Obsavio.NetworkAccessClient.Common.Config.VPNProfileContext context, int profileId)
        {
            Uri connectorUri = new Uri("/UI/View/ConnectorView.xaml", UriKind.Relative);

            // If the current item is a connect page, the profile is pushed into its form's view
            // model without navigating. Otherwise the connector page is loaded first and then
            // given the profile.
            Page page = frameNavigationService.CurrentContent as Page;
            // A null CurrentContent and a page holding another control both lead to navigation.
            if (page == null || !(page.Content is ConnectVPNControl))
            {
                page = frameNavigationService.NavigateToPage(connectorUri);
            }

            // The cast throws unless the page's content is a ConnectVPNControl, so
            // ConnectorView.xaml's content must be one. A control with another DataContext gets no
            // profile.
            ConnectVPNViewModel connectViewModel = ((ConnectVPNControl)page.Content).DataContext as ConnectVPNViewModel;
            if (connectViewModel != null)
            {
                connectViewModel.SetSelectedProfile(context, profileId);
            }
        }

        /// <summary>
        /// Loads the connector page, then opens the message of the day's page as a dialog. The
        /// dialog's DataContext is cast to MOTDViewModel, so it must be one.
        /// </summary>
        public void OpenConnectorPageWithMOTD(string messageText, bool closeOnConfirmation)
        {
            frameNavigationService.NavigateToPage(new Uri("/UI/View/ConnectorView.xaml", UriKind.Relative));
            Uri motdUri = new Uri("/UI/View/MOTDView.xaml", UriKind.Relative);

            MOTDViewModel motdViewModel = (MOTDViewModel)frameNavigationService.NavigateForDialog(motdUri).DataContext;
            // The properties are set after the dialog opens, and SetMOTDProperties raises
            // MessageText so the open page shows the text.
            motdViewModel.SetMOTDProperties(messageText, closeOnConfirmation);
        }
        /// <summary>
        /// These Switch methods navigate only when the current page has no DataContext. A page that
        /// already has a view model is left in place; the connect pages have none (their form,
        /// ConnectVPNControl, holds it).
        /// </summary>
        public void SwitchFromConnectToStatusPageIfRequired()
        {
            // Nothing happens when the frame's content is not a Page, including when it is null.
            if (frameNavigationService.CurrentContent is Page)
            {
                if (((Page)frameNavigationService.CurrentContent).DataContext == null)
                {
                    frameNavigationService.NavigateToPage(new Uri("/UI/View/VPNStatusView.xaml", UriKind.Relative));
                }
            }
        }

        public void SwitchFromStatusToConnectPageIfRequired()
        {
            if (frameNavigationService.CurrentContent is Page)
            {
                if (((Page)frameNavigationService.CurrentContent).DataContext == null)
                {
                    frameNavigationService.NavigateToPage(new Uri("/UI/View/ConnectorView.xaml", UriKind.Relative));
                }
            }
        }

        public void SwitchToWelcomePageIfRequired()
        {
            if (frameNavigationService.CurrentContent is Page)
            {
                if (((Page)frameNavigationService.CurrentContent).DataContext == null)
                {
                    frameNavigationService.NavigateToPage(new Uri("/UI/View/WelcomeView.xaml", UriKind.Relative));
                }
            }
        }

        public void SwitchToConnectPageIfRequired()
        {
            if (frameNavigationService.CurrentContent is Page)
            {
                if (((Page)frameNavigationService.CurrentContent).DataContext == null)
                {
                    // Goes to ConnectVPNView.xaml, a different page from the ConnectorView.xaml
                    // used by SwitchFromStatusToConnectPageIfRequired.
                    frameNavigationService.NavigateToPage(new Uri("/UI/View/ConnectVPNView.xaml", UriKind.Relative));
                }
            }
        }

        public void OpenStartPage()
        {
            OpenFromTemplate();
        }

        /// <summary>
        /// Stored only: setting it raises no change event, and nothing in this class reads it.
        /// </summary>
        public Page DisplayPage
        {
            get
            {
                return displayPage;
            }
            set
            {
                displayPage = value;
            }
        }

        public Visibility EnableChangePasswordTabItem
        {
            get { return enableChangePasswordTabItem; }
            set
            {
                enableChangePasswordTabItem = value;
                // Raised on every set, even when the value is unchanged, so the tab is
                // re-evaluated after each selection.
                RaisePropertyChanged(nameof(EnableChangePasswordTabItem));
            }
        }

        private void OpenFromTemplate()
        {
            frameNavigationService.NavigateToPage(new Uri("/UI/View/OurVpnConnect.xaml", UriKind.Relative));
        }
    }
}
