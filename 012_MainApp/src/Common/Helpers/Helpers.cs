using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp.Common.Helpers
{
    // Helpers that the VPN tab calls (issue 17 gives them their jobs).

    public static class StringCipher
    {
        public static string Decrypt(string cipherText)
        {
            return cipherText;
        }
    }

    public static class CrossThreadUtilities
    {
        public static void InsureUIThread(Action action)
        {
            if (Application.Current.Dispatcher.CheckAccess())
                action();
            else
                Application.Current.Dispatcher.Invoke(action);
        }
    }

    public static class DNSHelper
    {
        public const string SHARED_CONFIG_VPN_PROFILE_ID = "0";
    }

    public static class EnterpriseMigrationHelper
    {
        public static void AddOrUpdateDefaultProfile(ObservableCollection<VPNProfileModel> profiles)
        {
        }
    }

    public static class NACToast
    {
        public enum INIT
        {
            DISMISSAFTERXWITHFADING,
            DISMISSWITHBUTTON
        }
    }

    public static class _MSGS
    {
        public const string CONNECTION_FAILED = "CONNECTION_FAILED";
    }

    public static class ViewElementHelpers
    {
        public static DependencyObject GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element);
        }
    }

    public static class ShortCutHelpers
    {
        public static string CreateIcons(IEnumerable<VPNProfileModel> profiles)
        {
            return null;
        }

        public static string GetDesktopFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        public static string GetStartMenuFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
        }

        public static void CreateShortcuts(string iconDir, string dir, string arguments)
        {
        }
    }

    public class SelectedProfilesAbstractModel
    {
        public SelectedProfilesAbstractModel(IEnumerable<VPNProfileModel> profiles)
        {
            SelectedVPNConnectionModels = new List<VPNProfileModel>(profiles);
        }

        public List<VPNProfileModel> SelectedVPNConnectionModels { get; }

        public string GetMessage()
        {
            return string.Join(", ", SelectedVPNConnectionModels.ConvertAll(p => p.Description));
        }
    }

    public class FilterHelper
    {
        public bool IsMatchingFilter(VPNProfile profile, string filter)
        {
            return (profile.Name ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    /// <summary>
    /// The view side of the VPN tab's profile list.
    /// </summary>
    public class CollectionViewListener
    {
        public event PropertyChangedEventHandler CollectionViewPropertyChanged;

        public FilterHelper FilterHelper { get; } = new FilterHelper();

        public Window View { get; set; }

        public object GetDataContextForProperties()
        {
            return null;
        }

        public void PostPropertyEditMessage(Window dialog, VPNProfileModel profile)
        {
        }
    }

    /// <summary>
    /// The profiles selected in the list.
    /// </summary>
    public class VPNProfileSelection : ListCollectionView
    {
        public VPNProfileSelection(VPNProfileModel[] profiles) : base(profiles)
        {
        }

        public object Current => CurrentItem;
    }

    public static class LocalConfiguration
    {
        public static VPNProfileModel SelectedVPNProfile { get; set; }

        public static void ClearSuppressDialogSettings()
        {
        }

        public static IEnumerable<Tuple<VPNProfileContext, int, VPNProfile>> GetVPNProfiles()
        {
            return new VPNProfileProvider().GetAllProfiles().Select(p => Tuple.Create(p.Context, p.Id, p.VPNProfileConfig)).ToList();
        }

        public static VPNProfileModel ConstructVPNProfileModelFromConfiguration(VPNProfile configuration, VPNProfileContext context)
        {
            return new VPNProfileModel(configuration);
        }

        public static VPNProfileModel ImportVPNProfile(string fileName)
        {
            return new VPNProfileModel(VPNProfileImportExport.ReadProfileFile(fileName));
        }

        public static void InsertVPNProfile(VPNProfileModel profile)
        {
            new VPNProfileProvider().CreateProfile(profile);
        }

        public static void ExportVPNProfile(VPNProfileModel profile, string fileName)
        {
        }
    }
}
