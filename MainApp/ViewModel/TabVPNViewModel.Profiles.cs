using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight.Threading;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp.ViewModel
{
    /// <summary>
    /// The profile list's view, selection and filter of the VPN tab.
    /// </summary>
    public partial class TabVPNViewModel
    {
        private readonly GroupDescription[] prototypeGroupDescriptions = { new PropertyGroupDescription(nameof(VPNProfileModel.Context)) };

        private CollectionViewListener collectionViewListener;

        private string profileFilter = "";

        private VPNProfileDeleteMode deleteMode;

        public ListCollectionView VpnProfileCollection => (ListCollectionView)CollectionViewSource.GetDefaultView(VpnProfilesList);

        private VPNProfileSelection SelectedProfileCollection => CreateSelectedProfileCollection();

        public CollectionViewListener CollectionViewListener => collectionViewListener ?? (collectionViewListener = new CollectionViewListener(VpnProfileCollection));

        /// <summary>
        /// The filter box's text; each change filters the list again.
        /// </summary>
        public string ProfileFilter
        {
            get { return profileFilter; }
            set
            {
                if (Set(ref profileFilter, value))
                    VpnProfileCollection.Refresh();
            }
        }

        public bool IsFilterLocked { get; set; }

        private VPNProfileSelection CreateSelectedProfileCollection()
        {
            return new VPNProfileSelection(VpnProfileCollection.CurrentItem is VPNProfileModel current ? new[] { current } : new VPNProfileModel[0]);
        }

        /// <summary>
        /// Groups the list by context; the view sorts it as VPNMisc keeps it (SortProfileList).
        /// </summary>
        private void DoSortAndGroup()
        {
            VpnProfileCollection.GroupDescriptions.Clear();
            VpnProfileCollection.GroupDescriptions.Add(prototypeGroupDescriptions[0]);
            SortProfileList?.Invoke();
        }

        private void Connect(StartVPNConnection message)
        {
            if (!IsConDisconToggleChecked)
                ConnDisconnVPN();
        }

        private bool CanExecuteCloneToVpnProfile(object param)
        {
            return SelectedVPNProfile != null;
        }

        /// <summary>
        /// The deletion confirmation's Yes removes the selected profile.
        /// </summary>
        private void ConfirmationDialogUpdated(ConfirmationDialogUpdate update)
        {
            if (update.Result == MessageBoxResult.Yes)
                ClientMessaging.SendMessage(new RemoveProfile());
        }

        private void ValidateVPNProfileSelection(VPNProfileModel oldValue, VPNProfileModel newValue)
        {
        }

        private void CheckDefaultProfile()
        {
        }

        /// <summary>
        /// Selects the listed profile (the filter cleared) and connects it, on the UI thread.
        /// </summary>
        private static void SetProfileSelectedAndTryToConnectInDispatcher(VPNProfileModel profile, TabVPNViewModel tab)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                VPNProfileModel listed = tab.VpnProfilesList.FirstOrDefault(p => p.Context == profile.Context && p.Id == profile.Id);
                if (listed == null)
                    return;
                tab.ClearFilter();
                tab.VpnProfileCollection.MoveCurrentTo(listed);
                tab.ConnDisconnVPN();
            });
        }

        private void GetWorkingFolderWithDialog(string fileName)
        {
        }
    }
}
