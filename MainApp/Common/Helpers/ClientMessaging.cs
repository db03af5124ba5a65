using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling.Languages;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using MainApp.Messages;

namespace MainApp.Common.Helpers
{
    public delegate void MessageReceivedHandler(object recipient, object message);

    /// <summary>
    /// What the VPN tab shares with the rest of the app: the providers, the connection helper, and
    /// the messages that the app's parts send each other (MvvmLight's Messenger).
    /// </summary>
    public static class ClientMessaging
    {
        public delegate void VPNConnection(IVPNServiceStatus status);

        public static event VPNConnection ConnectionAttempted;

        public static IVPNProfileProvider VpnProfileProvider { get; set; }

        public static IVPNServiceStatusProvider VpnStatusProvider { get; set; }

        public static VPNConnectionHelper ConnectionHelper { get; set; }

        public static bool ManualVPNDisconnectRequested { get; set; }

        public static IEnumerable<User> Users { get; set; } = new List<User>();

        public static void SendMessage<T>(T message)
        {
            Messenger.Default.Send(message);
        }

        // The Messenger holds an action's target only weakly unless it is kept alive, and nothing
        // else holds the wrappers below: kept alive, they hear their messages after a collection.
        public static void AttachListener<T>(object recipient, MessageReceivedHandler handler)
        {
            Messenger.Default.Register<T>(recipient, message => handler(recipient, message), true);
        }

        public static void AttachListener<T>(object recipient, Action handler)
        {
            Messenger.Default.Register<T>(recipient, message => handler(), true);
        }

        public static void AttachListener<T>(object recipient, Action<T> handler)
        {
            Messenger.Default.Register(recipient, handler);
        }

        public static void AttachListener<T>(object recipient, Action<int> handler) where T : ConnectToProfileById
        {
            Messenger.Default.Register<T>(recipient, message => handler(message.Id), true);
        }

        public static void DisplayClientErrorMessageAsync(StatusCode code, string message)
        {
            Dialogs.ShowErrorMessage(null, Resources.ProgramTitle, message);
        }

        public static void DisconnectMessage(string message)
        {
        }

        public static void NotifyUserOfAuthenticationProfile()
        {
        }

        public static void ProcessPotentialAuthenticationResponse()
        {
        }

        public static void ShowVersionCheckPage()
        {
        }
    }
}
