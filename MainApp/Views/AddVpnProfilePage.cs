using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using MainApp.Common.Helpers;
using MainApp.ViewModel;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp.Views
{
    /// <summary>
    /// The page on which the VPN tab creates, clones and edits a profile: its name and server,
    /// saved or dropped; the page then leaves the window.
    /// </summary>
    public class AddVpnProfilePage : Page
    {
        public AddVpnProfilePage()
        {
            var description = new TextBox();
            description.SetBinding(TextBox.TextProperty, "Profile.Description");
            var server = new TextBox();
            server.SetBinding(TextBox.TextProperty, "Profile.VPNProfileConfig.ServerAddress");
            var save = new Button { Content = "Save", IsDefault = true, MinWidth = 75 };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(8, 0, 0, 0) };
            save.Click += (sender, e) =>
            {
                ViewModel.Save();
                Close();
            };
            cancel.Click += (sender, e) => Close();
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 10, 0, 0) };
            buttons.Children.Add(save);
            buttons.Children.Add(cancel);
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = "Description" });
            panel.Children.Add(description);
            panel.Children.Add(new TextBlock { Text = "Server" });
            panel.Children.Add(server);
            panel.Children.Add(buttons);
            Content = panel;
            DataContext = ViewModel;
        }

        public AddVpnProfileViewModel ViewModel { get; } = new AddVpnProfileViewModel();

        private void Close()
        {
            // The main window's frame shows the page; its content is no logical child.
            ((MainWindow)Window.GetWindow(this)).GridPageScollView.Content = null;
        }
    }

    public class AddVpnProfileViewModel : ObservableObject
    {
        private VPNProfileModel profile;

        public CheckOption CloneVpnProfileAdmin { get; } = new CheckOption();

        public VPNProfileModel Profile
        {
            get { return profile; }
            private set { Set(ref profile, value); }
        }

        /// <summary>
        /// A profile that is not stored yet (ID 0) goes to the User context when user-context
        /// profiles are allowed, else to the Machine context.
        /// </summary>
        public void UpdateProfileContext(TabVPNViewModel tab, VPNProfileModel profile)
        {
            if (profile.Id == 0)
                profile.VPNProfileConfig.Context = ClientMessaging.VpnProfileProvider.IsUserContextProfilesEnabled() ? VPNProfileContext.User : VPNProfileContext.Machine;
            Profile = profile;
        }

        /// <summary>
        /// The administrator's copy is a Machine profile.
        /// </summary>
        public void CloneToVpnProfile(TabVPNViewModel tab, VPNProfileModel profile)
        {
            profile.VPNProfileConfig.Context = VPNProfileContext.Machine;
            Profile = profile;
        }

        /// <summary>
        /// Stores the profile, a new one under the next free ID.
        /// </summary>
        public void Save()
        {
            ClientMessaging.VpnProfileProvider.SaveProfile(Profile);
        }
    }

    public class CheckOption
    {
        public bool Checked { get; set; }
    }
}
