using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using MainApp.Views.Subviews;
using Message = MainApp.Helpers.MessageBuilder.Message;

namespace MainApp.Common.Helpers
{
    // Helpers that the VPN tab calls.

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
        /// <summary>
        /// The element's window; the main window for an element that is in none yet.
        /// </summary>
        public static DependencyObject GetWindow(DependencyObject element)
        {
            return Window.GetWindow(element) ?? Application.Current.MainWindow;
        }
    }

    /// <summary>
    /// Shortcuts that start this app with ConnectArgument and a profile's string ID ("Machine:4"),
    /// which connects that profile.
    /// </summary>
    public static class ShortCutHelpers
    {
        public const string ConnectArgument = "connect-vpn-profile";

        private static Logger logger = LogManager.GetLogger("ShortCutHelpers");

        /// <summary>
        /// A new folder of the user's application data (the shortcuts keep pointing at it) with the
        /// app's icon once per profile, named by the profile's context and ID ("Machine.4.ico").
        /// </summary>
        public static string CreateIcons(IEnumerable<VPNProfileModel> profiles)
        {
            string iconDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obsavio", "ShortcutIcons", DateTime.Now.Ticks.ToString());
            Directory.CreateDirectory(iconDir);
            using (Icon icon = Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName))
                foreach (VPNProfileModel profile in profiles)
                    using (FileStream file = File.Create(Path.Combine(iconDir, profile.Context + "." + profile.Id + ".ico")))
                        icon.Save(file);
            return iconDir;
        }

        public static string GetDesktopFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        }

        public static string GetStartMenuFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
        }

        /// <summary>
        /// One shortcut in dir per icon of iconDir, named after its profile, that starts this app
        /// with ConnectArgument, the profile's string ID and the arguments; Windows' shell writes it.
        /// </summary>
        public static void CreateShortcuts(string iconDir, string dir, string arguments)
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            foreach (string icon in Directory.GetFiles(iconDir, "*.ico"))
            {
                string stringId = Path.GetFileNameWithoutExtension(icon).Replace('.', ':');
                Tuple<VPNProfileContext, int> key = ClientMessaging.VpnProfileProvider.GetVPNProfileFromStringId(stringId);
                if (key == null)
                    continue;
                string name = ClientMessaging.VpnProfileProvider.GetProfileById(key.Item1, key.Item2).Description;
                string link = Path.Combine(dir, string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)) + ".lnk");
                if (shellType == null)
                {
                    logger.Error("No shell to write the shortcut {0}", link);
                    continue;
                }
                dynamic shortcut = ((dynamic)Activator.CreateInstance(shellType)).CreateShortcut(link);
                shortcut.TargetPath = Process.GetCurrentProcess().MainModule.FileName;
                shortcut.Arguments = ConnectArgument + " " + stringId + arguments;
                shortcut.IconLocation = icon;
                shortcut.Save();
            }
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
        /// <summary>
        /// The filter text is found in the profile's name (its description) or server, case aside.
        /// </summary>
        public bool IsMatchingFilter(VPNProfile profile, string filter)
        {
            return new[] { profile.Name, profile.ServerAddress }.Any(value => (value ?? "").IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    /// <summary>
    /// The view side of the VPN tab's profile list.
    /// </summary>
    public class CollectionViewListener
    {
        private readonly ICollectionView profiles;

        public CollectionViewListener(ICollectionView profiles)
        {
            this.profiles = profiles;
        }

        public event PropertyChangedEventHandler CollectionViewPropertyChanged;

        public FilterHelper FilterHelper { get; } = new FilterHelper();

        /// <summary>
        /// The main window that shows the tab (its code-behind sets it once loaded).
        /// </summary>
        public Window View { get; set; }

        /// <summary>
        /// The profile whose properties are shown: the list's current one.
        /// </summary>
        public object GetDataContextForProperties()
        {
            return profiles.CurrentItem;
        }

        /// <summary>
        /// Shows the profile's properties in a dialog like the given one; what OK gives is saved.
        /// </summary>
        public void PostPropertyEditMessage(Window dialog, VPNProfileModel profile)
        {
            VPNProfile config = profile.VPNProfileConfig;
            var message = new Message { KeepAliveTimeout = config.KeepAliveTimeout, ConnectTimeout = config.ConnectTimeout, RetryTimeout = config.RetryTimeout, AccessControlTimeout = config.AccessControlTimeout, MaxRetryAttempts = config.MaxRetryAttempts };
            var properties = new VPNProfilePropertiesDialog { Owner = dialog.Owner, DataContext = message };
            if (properties.ShowDialog() == true)
                LocalConfiguration.SaveVPNProfileProperties(profile, message);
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

        /// <summary>
        /// The listed profiles as context, ID and profile; a Machine profile's ID is negative, as
        /// the apps hand IDs on (GetSignedProfileId).
        /// </summary>
        public static IEnumerable<Tuple<VPNProfileContext, int, VPNProfile>> GetVPNProfiles()
        {
            return ClientMessaging.VpnProfileProvider.GetAllProfiles().Select(p => Tuple.Create(p.Context, GetSignedProfileId(p.Context, p.Id), p.VPNProfileConfig)).ToList();
        }

        /// <summary>
        /// The ID of the listed profile that the string ID ("Machine:4") names, negative for a
        /// Machine profile; 0 when none is.
        /// </summary>
        public static int GetSignedProfileId(string stringId)
        {
            Tuple<VPNProfileContext, int> key = ClientMessaging.VpnProfileProvider.GetVPNProfileFromStringId(stringId);
            return key == null ? 0 : GetSignedProfileId(key.Item1, key.Item2);
        }

        private static int GetSignedProfileId(VPNProfileContext context, int id)
        {
            return context == VPNProfileContext.Machine ? -id : id;
        }

        /// <summary>
        /// A model of the stored profile; its configuration's default-settings value is the
        /// stored default mark where the configuration gives none.
        /// </summary>
        public static VPNProfileModel ConstructVPNProfileModelFromConfiguration(VPNProfile configuration, VPNProfileContext context)
        {
            configuration.Configuration.DefaultSettings = configuration.Configuration.DefaultSettings ?? configuration.IsDefault;
            return new VPNProfileModel(configuration);
        }

        /// <summary>
        /// The file's profile, in the User context when user-context profiles are allowed, else
        /// in the Machine context; InvalidOperationException when the file holds none.
        /// </summary>
        public static VPNProfileModel ImportVPNProfile(string fileName)
        {
            VPNProfile profile = VPNProfileImportExport.ReadProfileFile(fileName);
            profile.Context = ClientMessaging.VpnProfileProvider.IsUserContextProfilesEnabled() ? VPNProfileContext.User : VPNProfileContext.Machine;
            return new VPNProfileModel(profile);
        }

        public static void InsertVPNProfile(VPNProfileModel profile)
        {
            ClientMessaging.VpnProfileProvider.CreateProfile(profile);
        }

        public static void ExportVPNProfile(VPNProfileModel profile, string fileName)
        {
            VPNProfileImportExport.WriteProfileFile(profile.VPNProfileConfig, fileName);
        }

        /// <summary>
        /// Stores the timeouts and retries that the properties dialog gave.
        /// </summary>
        public static void SaveVPNProfileProperties(VPNProfileModel profile, Message message)
        {
            VPNProfile config = profile.VPNProfileConfig;
            config.KeepAliveTimeout = message.KeepAliveTimeout;
            config.ConnectTimeout = message.ConnectTimeout;
            config.RetryTimeout = message.RetryTimeout;
            config.AccessControlTimeout = message.AccessControlTimeout;
            config.MaxRetryAttempts = message.MaxRetryAttempts;
            ClientMessaging.VpnProfileProvider.SaveProfile(profile);
        }
    }
}
