using System.Windows.Controls;
using MainApp.ViewModel;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp.Views
{
    /// <summary>
    /// The page on which the VPN tab creates, clones and edits a profile.
    /// </summary>
    public class AddVpnProfilePage : Page
    {
        public AddVpnProfileViewModel ViewModel { get; } = new AddVpnProfileViewModel();
    }

    public class AddVpnProfileViewModel
    {
        public CheckOption CloneVpnProfileAdmin { get; } = new CheckOption();

        public VPNProfileModel Profile { get; private set; }

        public void UpdateProfileContext(TabVPNViewModel tab, VPNProfileModel profile)
        {
            Profile = profile;
        }

        public void CloneToVpnProfile(TabVPNViewModel tab, VPNProfileModel profile)
        {
            Profile = profile;
        }
    }

    public class CheckOption
    {
        public bool Checked { get; set; }
    }
}
