using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp.ViewModel
{
    /// <summary>
    /// The profile list's view, selection and filter of the VPN tab (issue 17 gives them their jobs).
    /// </summary>
    public partial class TabVPNViewModel
    {
        private readonly GroupDescription[] prototypeGroupDescriptions = { new PropertyGroupDescription(nameof(VPNProfileModel.Context)) };

        public ListCollectionView VpnProfileCollection => (ListCollectionView)CollectionViewSource.GetDefaultView(VpnProfilesList);

        private VPNProfileSelection SelectedProfileCollection => CreateSelectedProfileCollection();

        public CollectionViewListener CollectionViewListener { get; } = new CollectionViewListener();

        public string ProfileFilter { get; set; } = "";

        public bool IsFilterLocked { get; set; }

        private VPNProfileSelection CreateSelectedProfileCollection()
        {
            return new VPNProfileSelection(VpnProfileCollection.CurrentItem is VPNProfileModel current ? new[] { current } : new VPNProfileModel[0]);
        }

        private void DoSortAndGroup()
        {
        }

        private void Connect(StartVPNConnection message)
        {
        }

        private void ValidateVPNProfileSelection(VPNProfileModel oldValue, VPNProfileModel newValue)
        {
        }

        private void CheckDefaultProfile()
        {
        }

        private static void SetProfileSelectedAndTryToConnectInDispatcher(VPNProfileModel profile, TabVPNViewModel tab)
        {
        }

        private void GetWorkingFolderWithDialog(string fileName)
        {
        }
    }
}
