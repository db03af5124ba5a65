using System.Windows;
using MainApp.Common.Helpers;

namespace MainApp.Messages
{
    // The messages that the VPN tab sends and receives through ClientMessaging.

    public class ProfilesLoaded
    {
    }

    public class EditVPNProfile
    {
    }

    public class RemoveProfile
    {
    }

    public class StartVPNConnection
    {
    }

    public class ConnectToProfileById
    {
        public int Id { get; set; }
    }

    public class UnreachableDestination
    {
    }

    public class ConnectionError
    {
    }

    public class ConfirmationDialogUpdate
    {
        public ConfirmationDialogUpdate(MessageBoxResult result)
        {
            Result = result;
        }

        public MessageBoxResult Result { get; }
    }

    public class ConnectionSuccessful
    {
    }

    public class ConnectionUnsuccessful
    {
    }

    public class ShowToastMessage
    {
        public ShowToastMessage(NACToast.INIT init, string title, string content, int duration = 0)
        {
            Init = init;
            Title = title;
            Content = content;
            Duration = duration;
        }

        public NACToast.INIT Init { get; }

        public string Title { get; }

        public string Content { get; }

        public int Duration { get; }
    }

    public class OpenLogAction
    {
    }

    public class ShowStatusScreenCommand
    {
    }

    public class ShowVPNProfileList
    {
        public ShowVPNProfileList(bool refresh)
        {
        }
    }
}
