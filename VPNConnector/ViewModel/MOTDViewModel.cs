/*
 * Backs the message-of-the-day page: MainViewModel fills in the text and the close mode through
 * SetMOTDProperties, and CloseCommand leaves the page. Without closeOnConfirmation, closing simply
 * goes back. With it, the frame's back entry is dropped before going back, or the start page is
 * loaded when the frame has no history.
 */
using System;
using Obsavio.NetworkAccessClient.Common.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using VPNConnector.Source;

namespace VPNConnector.ViewModel
{
    public class MOTDViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        IFrameNavigationService frameNavigationService;

        private string messageText;
        private string welcomePicturePath;
        /// <summary>
        /// False by default, so a page opened without SetMOTDProperties closes with a plain GoBack.
        /// </summary>
        private bool closeOnConfirmation = false;

        public RelayCommand CloseCommand { get; private set; }

        public bool CloseOnConfirmation
        {
            get { return closeOnConfirmation; }
            set
            {
                closeOnConfirmation = value;
            }
        }

        public MOTDViewModel(IFrameNavigationService navigationService)
        {
            CloseCommand = new RelayCommand(CloseCommandMethod);

            frameNavigationService = navigationService;
        }

        public void SetMOTDProperties(string messageText, bool closeOnConfirmation)
        {
            this.messageText = messageText;
            this.closeOnConfirmation = closeOnConfirmation;
            // Only MessageText is announced; the close mode is read when the command runs, so it
            // needs no event.
            RaisePropertyChanged(nameof(MessageText));
        }

        public void CloseCommandMethod()
        {
            if (closeOnConfirmation)
            {
                Uri startUri = new Uri("/UI/View/OurVpnConnect.xaml", UriKind.Relative);
                // With no back history the start page is loaded instead.
                if (frameNavigationService.MainFrame.CanGoBack)
                {
                    // The frame is given pages as objects, so its back entry need not name the
                    // page: the navigation service's history does.
                    frameNavigationService.MainFrame.RemoveBackEntry();
                    frameNavigationService.GoBack();
                }
                else
                {
                    frameNavigationService.NavigateToPage(startUri);
                }
            }
            else
            {
                frameNavigationService.GoBack();
            }
        }

        public string MessageText
        {
            get { return messageText; }
            set
            {
                messageText = value;
            }
        }

        public string WelcomePicturePath
        {
            get { return welcomePicturePath; }
            set
            {
                welcomePicturePath = value;
            }
        }

    }
}
