/*
 * Runs the VPN profile tab. It keeps an observable list of profile models, clears and refills it
 * from the profile provider each time a ProfilesLoaded message arrives, and offers relay commands
 * to create, edit, delete, import, export, clone, add shortcuts and connect or disconnect. The
 * constructor attaches ClientMessaging listeners that route edit, removal, connection, error and
 * delete-confirmation messages to handlers here. VPNStatusChanged receives status from both the
 * status provider and ClientMessaging.ConnectionAttempted, and sets the connect and disconnect
 * menu and toggle flags on the UI dispatcher. The connected profile ID is shared state:
 * ConnDisconnVPN sets it before a connect, a failed or ended connection resets it to zero,
 * SelectedVPNProfile uses it to pick from a multi-item selection, and IsMatchingVpnProfileFilter
 * lets that profile pass any non-null filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.UI.Model;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI;
using Obsavio.NetworkAccessClient.Common.UI.View;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

using NLog;
using MainApp.Helpers;
using MainApp.Common.Helpers;
using MainApp.Messages;
using Message = MainApp.Helpers.MessageBuilder.Message;
using MainApp.Views;
using Obsavio.NetworkAccessClient.Common.IPC;
using System.ComponentModel;
using GalaSoft.MvvmLight.Threading;

namespace MainApp.ViewModel
{
    /// <summary>
    /// View model of the VPN profiles tab.
    /// </summary>
    public partial class TabVPNViewModel : ViewModelBase
    {
        /// <summary>
        /// One logger shared by every instance. It is named "TabVPNViewModel" so its entries can be
        /// told apart in the log output.
        /// </summary>
        private static Logger log = LogManager.GetLogger("TabVPNViewModel");

        public string TabName
        {
            get
            {
                // The name is looked up in the application resources on every read. FindResource
                // throws if the "TabVPN" key is absent.
                return (string)System.Windows.Application.Current.FindResource("TabVPN");
            }

        }

        // Indicates whether or not VPN profiles should be reloaded from the underlying data.  
        // This becomes false after the view model is initially loaded so that just after login when Access Agent connects again, it doesn't reset the last saved search criteria 
        private bool reloadVpnProfiles = false;
        // Indicates whether or not VPN profiles should be resorted.  Used to delay the initial sort and group after vpn profile list is loaded
        // We need to delay sort and group until after ItemsControl.ItemContainerGenerator event to ensure that the next/prev changes 
        // are applied after rendering the groups.
        readonly bool delaySortAndGroup = false;
        /// <summary>
        /// Created once in the constructor with the main window as owner. It is passed as the
        /// target of edit messages and used as the owner of the missing-profile error box in
        /// ConnDisconnVPN.
        /// </summary>
        private MainApp.Views.Subviews.VPNProfilePropertiesDialog profilePropertiesDialog;

        #region Commands

        public RelayCommand<object> NewVPNProfileCommand { get; private set; }      // Create a new VPN profile.  Changed from parameter-less to object because it otherwise generated exception when connection was invalid.
        public RelayCommand EditVPNProfileCommand { get; private set; }             // Edit the currently selected VPN profile
        public RelayCommand<object> DeleteVPNProfileCommand { get; private set; }   // Delete one or more selected VPN profiles
        public RelayCommand<object> ImportVPNProfileCommand { get; private set; }   // Import a VPN profile from a file
        public RelayCommand ExportVPNProfileCommand { get; private set; }           // Export currently selected VPN profiles to a file
        public RelayCommand<object> DesktopShortcutCommand { get; private set; }    // Create a shortcut on the desktop for selected VPN profiles
        public RelayCommand<object> StartMenuShortcutCommand { get; private set; }  // Create a shortcut in the start menu for selected VPN profiles
        public RelayCommand<object> CloneToVPNProfileCommand { get; private set; }  // // Clone the VPN profile and resave it,  Changed from parameter-less to object because it otherwise generated exception when connection was invalid.
        /// <summary>
        /// Whether this command connects or disconnects is decided at run time by
        /// IsConDisconToggleChecked, not by a parameter.
        /// </summary>
        public RelayCommand ConnDisconnVPNCommand { get; private set; }             // Changed the SelectedVPNProfile, Creates a Toggle button to initiate a connection when toggled on and a disconnection  when toggled off
        #endregion Commands

        #region private variables

        /// <summary>
        /// One backing field for both IsConDisconToggleChecked and IsVPNProfileSelected, so writing
        /// through either property changes what the other returns.
        /// </summary>
        private bool isConDisconVPNMenuItemChecked;         
        /// <summary>
        /// Backs ConnectMenuItemEnabled. VPNStatusChanged keeps it the opposite of
        /// isDisconnectMenuItemEnabled.
        /// </summary>
        private bool isConnDisconnVPNMenuItemEnabled;
        private bool isDisconnectMenuItemEnabled;
        private object selectedVpnProfile_;
        /// <summary>
        /// Read only in the IsVPNProfileSelected setter, whose isDefaultProfile field it sets while
        /// a VPN is connected.
        /// </summary>
        private VPNProfileModel selectedProfileModel;
        /// <summary>
        /// This and the two fields below stay null until the first ProfilesLoaded message.
        /// RemoveProfile and ConnectToProfileById dereference them, so those handlers depend on
        /// that message having come first.
        /// </summary>
        private IVPNProfileProvider profileProvider;
        private IVPNServiceStatusProvider vpnStatusProvider;
        /// <summary>
        /// VPNStatusChanged also fills this from ClientMessaging when it is still null, because a
        /// status event can arrive before the profiles are loaded.
        /// </summary>
        private VPNConnectionHelper connectionHelper;

        /// <summary>
        /// Zero means no connection attempt is being tracked. ConnDisconnVPN sets it to the
        /// profile's ID before calling Connect, and a Disconnected status only counts in
        /// VPNStatusChanged while it is above zero.
        /// </summary>
        private int connectedVPNProfileId;
        private VPNProfileContext connectedProfileContext;
        private string connectedProfileName;
        #endregion

        public event ProfileListEventUpdate SortProfileList;
        public delegate void ProfileListEventUpdate();

        /// <summary>
        /// Initializes a new instance of the TabVPNViewModel class.
        /// </summary>
        public TabVPNViewModel(bool fromLogin)
        {
            // delaySortAndGroup is readonly, so this constructor is the only place it can be set.
            this.delaySortAndGroup = true;
            this.reloadVpnProfiles = true;

            // A new list on each construction; the ProfilesLoaded handler refills this same
            // instance rather than replacing it, so existing bindings stay valid.
            this.VpnProfilesList = new ObservableCollection<VPNProfileModel>();
            // The list itself is registered as its lock object. WPF takes that lock before reading
            // the collection from a non-UI thread, so the lock in the ProfilesLoaded handler must
            // use this same instance.
            BindingOperations.EnableCollectionSynchronization(this.VpnProfilesList, VpnProfilesList);

            //Profile Loaded Messenger Listener
            MessageReceivedHandler l_HandleMessageProfilesLoaded = (o, m) =>
            {
                // participant filter and load VPN console

                this.profileProvider = ClientMessaging.VpnProfileProvider;
                // Its StatusChanged event is hooked below, after any earlier subscription has been
                // removed.
                this.vpnStatusProvider = ClientMessaging.VpnStatusProvider;
                this.connectionHelper = ClientMessaging.ConnectionHelper;

                // The list is cleared and refilled on every ProfilesLoaded message. The event
                // subscriptions below are taken off first, so a second message does not double them.
                ClientMessaging.ConnectionAttempted -= this.VPNStatusChanged;
                this.vpnStatusProvider.StatusChanged -= VPNStatusChanged;
                ((INotifyCollectionChanged)VpnProfilesList).CollectionChanged -= TabVPNViewModel_CollectionChanged;
                // Under the lock that the list is registered with, so WPF does not read it meanwhile.
                lock (this.VpnProfilesList)
                {
                    this.VpnProfilesList.Clear();
                    // ToList takes a snapshot before adding. Each Add raises CollectionChanged,
                    // but TabVPNViewModel_CollectionChanged was unhooked above, so regrouping does
                    // not run once per profile during the reload. It is hooked again once the list
                    // is full.
                    ClientMessaging.VpnProfileProvider.GetAllProfiles().ToList().ForEach(delegate (VPNProfileModel model)
                    {
                        this.VpnProfilesList.Add(model);
                    });
                }

                // Connection attempts and status changes both go to VPNStatusChanged, so the same
                // menu and toast logic runs whichever source reports first.
                ClientMessaging.ConnectionAttempted += new ClientMessaging.VPNConnection(this.VPNStatusChanged);
                //Start listening for VPN Status Changes.
                this.vpnStatusProvider.StatusChanged += VPNStatusChanged;

                //WireUp handling for collection to ensure UI updates properly for group header counts.
                ((INotifyCollectionChanged)VpnProfilesList).CollectionChanged += TabVPNViewModel_CollectionChanged;

                //Wire up to collection view.
                this.VpnProfileCollection.Filter = delegate (object item)
                {
                    this.UpdateProfileFilter();

                    // Setting Filter makes the view run this for each item. The result depends on
                    // ProfileFilter and ConnectedVPNProfileID at that moment, so a change to
                    // either shows only after the view refreshes.
                    return this.IsMatchingVpnProfileFilter(item as VPNProfileModel);
                };

                //Wire up for updated filtration
                this.CollectionViewListener.CollectionViewPropertyChanged += (sender, e) => ReapplyVPNProfileFilter(e.PropertyName);

                //Do the sort if not from login.
                if (!fromLogin) this.DoSortAndGroup();
            };

            //Attach listener for messages.
            ClientMessaging.AttachListener<ProfilesLoaded>(this, l_HandleMessageProfilesLoaded);
            // Each message type goes to one handler. These are attached once per instance, while
            // the ProfilesLoaded handler above runs again for every such message.
            ClientMessaging.AttachListener<EditVPNProfile>(this, this.DoEditVpnProfile);
            ClientMessaging.AttachListener<RemoveProfile>(this, this.RemoveProfile);
            ClientMessaging.AttachListener<StartVPNConnection>(this, Connect);
            ClientMessaging.AttachListener<ConnectToProfileById>(this, ConnectToProfileById);
            ClientMessaging.AttachListener<UnreachableDestination>(this, UnreachableDestinationAddress);
            ClientMessaging.AttachListener<ConnectionError>(this, HandleConnectionError);
            // DoDeleteVPNProfile sends ConfirmationDialogUpdate after its dialog closes, so a
            // delete confirmation comes back into this instance through this listener.
            ClientMessaging.AttachListener<ConfirmationDialogUpdate>(this, ConfirmationDialogUpdated);
            #region Commands Binding

            // RelayCommand pairs each action with its CanExecute predicate. New, Delete, Import
            // and Connect/Disconnect always report executable; Edit, Export and both shortcut
            // commands depend on the current selection.
            NewVPNProfileCommand = new RelayCommand<object>(CreateNewVpnProfile, CanExecuteCreateNewVpnProfile);
            EditVPNProfileCommand = new RelayCommand(DoEditVpnProfile, CanExecuteEditVPNProfile);
            DeleteVPNProfileCommand = new RelayCommand<object>(DoDeleteVPNProfile, CanExecuteDoDeleteVPNProfile);
            ImportVPNProfileCommand = new RelayCommand<object>(ImportVPNProfile, CanExecuteImportVPNProfile);
            ExportVPNProfileCommand = new RelayCommand(ExportVPNProfile, CanExecuteExportVPNProfile);
            DesktopShortcutCommand = new RelayCommand<object>(CreateDesktopShortcut, CanExecuteCreateDesktopShortcut);
            StartMenuShortcutCommand = new RelayCommand<object>(CreateStartMenuShortcut, CanExecuteCreateStartMenuShortcut);
            CloneToVPNProfileCommand = new RelayCommand<object>(CloneToVpnProfile, CanExecuteCloneToVpnProfile);
            ConnDisconnVPNCommand = new RelayCommand(ConnDisconnVPN, CanConnDisconnVPN);
            #endregion Commands Binding

            if (this.profilePropertiesDialog == null)
            {
                // Owner makes the dialog stay above the main window and centre on it when it opens
                // with CenterOwner.
                this.profilePropertiesDialog = new MainApp.Views.Subviews.VPNProfilePropertiesDialog();
                this.profilePropertiesDialog.Owner = Application.Current.MainWindow;
            }
        }

        /// <summary>
        /// Returns an enumerable collection of visible VPN profiles after filtering and/or sorting.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<VPNProfileModel> GetVisibleVPNProfiles()
        {
            List<VPNProfileModel> profileModels = new List<VPNProfileModel>();
            // This replaces the filter set when profiles load, and it also requires
            // VPNProfileConfig.IsVisible. Assigning Filter makes the view test its items, and each
            // one that passes is appended to profileModels. The returned list therefore holds the
            // visible models in the order the view tested them.
            this.VpnProfileCollection.Filter = delegate (object item)
            {
                VPNProfileModel profileModel = item as VPNProfileModel;
                if (profileModel != null && profileModel.VPNProfileConfig.IsVisible && this.IsMatchingVpnProfileFilter(profileModel))
                {
                    profileModels.Add(profileModel);
                    return true;
                }
                return false;
            };

            return profileModels;
        }

        /// <summary>
        /// Gets the list of VPN profile models.
        /// </summary>
        public ObservableCollection<VPNProfileModel> VpnProfilesList { get; private set; }

        public VPNProfileModel SelectedVPNProfile
        {
            get
            {
                VPNProfileModel profileModel;
                // With nothing selected the property is null, which makes
                // CanExecuteExportVPNProfile false.
                if (this.SelectedProfileCollection.Count == 0)
                    return null;
                // With exactly one selected model, that model is returned. With several, the one
                // whose ID equals connectedVPNProfileId is taken from the selection's source,
                // which must be a VPNProfileModel array or the cast throws. Example: selection IDs
                // 3 and 7 with connected ID 7 returns the model with ID 7; with connected ID 0 it
                // returns null.
                if (this.SelectedProfileCollection.Count == 1 && this.SelectedProfileCollection.Current is VPNProfileModel)
                    profileModel = (VPNProfileModel)this.SelectedProfileCollection.Current;
                else
                    profileModel = ((VPNProfileModel[])this.SelectedProfileCollection.SourceCollection).FirstOrDefault(model => model.VPNProfileConfig.ID == connectedVPNProfileId);
                return profileModel;
            }
            set
            {
                // The old value is the selected model matching the connected ID, read before the
                // move. It is passed to VPNProfileSelectionChanged alongside the new value.
                VPNProfileModel oldValue = ((VPNProfileModel[])this.SelectedProfileCollection.SourceCollection).FirstOrDefault(model => model.VPNProfileConfig.ID == connectedVPNProfileId);
                this.SelectedProfileCollection.MoveCurrentTo(value);
                // The getter is read again after the move. The two change handlers run only when
                // it yields a model, so moving to nothing triggers neither.
                if (this.SelectedVPNProfile != null)
                {
                    HandleVPNProfileChanged();
                    this.VPNProfileSelectionChanged(oldValue, value);
                }
            }
        }

        #region NewVPNProfile
        /// <summary>
        /// The parameter must be an AddVpnProfilePage or the cast throws. The page's view model
        /// gets this tab and a fresh User-context model, and OnProfilePropertyEdit then clears the
        /// filter and shows the page.
        /// </summary>
        private void CreateNewVpnProfile(object _addProfilePage)
        {
            VPNProfileModel connectionModel = new VPNProfileModel(VPNProfileContext.User);

            AddVpnProfilePage addVPNPage = (AddVpnProfilePage)_addProfilePage;
            addVPNPage.ViewModel.UpdateProfileContext(this, connectionModel);
            OnProfilePropertyEdit(addVPNPage, (VPNProfileModel)this.CollectionViewListener.GetDataContextForProperties());
        }

        private bool CanExecuteCreateNewVpnProfile(object param)
        {
            return true;
        }

        #endregion NewVPNProfile

        #region EditVPNProfile
        private void DoEditVpnProfile()
        {
            // The current item of the selection, not SelectedVPNProfile, so the connected-ID rule
            // for multiple selections plays no part here.
            VPNProfileModel selectedProfile = this.SelectedProfileCollection.CurrentItem as VPNProfileModel;

            //If they are admin there is a chance user might not have access
            //so check if user has access to the selected profile
            if (selectedProfile != null && selectedProfile.VPNProfileConfig.Context == VPNProfileContext.Machine)
            {
                // Only Machine-context profiles opened by users below NetworkAdmin are checked.
                // The profile is allowed when the user's record lists a VPN profile of the same
                // Name.
                if (ClientConfigurationHelper2.Config.User.UserLevel != UserLevel.NetworkAdmin)
                {
                    // If no user record matches the configured username, the check is skipped and
                    // editing goes ahead.
                    User user = Common.Helpers.ClientMessaging.Users.Where(u => u.Name == ClientConfigurationHelper2.Config.User.Username).FirstOrDefault();

                    if (user != null)
                    {
                        VPNProfile2 profile = user.VPNProfiles.Where(p => p.Name == selectedProfile.VPNProfileConfig.Name).FirstOrDefault();
                        if (profile == null)
                        {
                            Common.Helpers.ClientMessaging.DisplayClientErrorMessageAsync(StatusCode.AccessDenied, (string)System.Windows.Application.Current.FindResource("VPN_Message_NotAddminGranted_User"));
                            //NAM-1252 - if user does not have access to the selected admin profile
                            //Select the first profile with user context
                            this.SelectedProfileCollection.MoveCurrentToFirst();
                            return;
                        }
                    }
                }
            }

            if (selectedProfile != null)
            {
                // The listed model is marked as editing. The message below carries a clone, so
                // changes made in the dialog land on the copy and not on the bound list item.
                selectedProfile.SetEditing(true);
                //We manually post a message because we are modifying the
                //connection model while it is in a bound collection and therefore
                //the DB won't get saved unless we notify the
                //helper class asking it to send a message.
                //This is a "WorkAround".
                this.CollectionViewListener.PostPropertyEditMessage(profilePropertiesDialog, selectedProfile.Clone() as VPNProfileModel);
            }
        }

        private bool CanExecuteEditVPNProfile()
        {
            if (this.VpnProfileCollection != null)
            {
                VPNProfileModel selectedModel = this.VpnProfileCollection.CurrentItem as VPNProfileModel;
                // An ID of 0 is what this class gives clones and removed profiles, so neither can
                // be edited through this command.
                return selectedModel != null && selectedModel.VPNProfileConfig.ID > 0;
            }
            return false;
        }
        #endregion EditVPNProfile

        #region DeleteVPNProfile
        private void DoDeleteVPNProfile(object o)
        {
            List<VPNProfileModel> selectedProfileModels = new List<VPNProfileModel>();
            // Every selected profile is summarised for the dialog. The removal itself happens
            // later, in RemoveProfile.
            selectedProfileModels.AddRange((VPNProfileModel[])this.SelectedProfileCollection.SourceCollection);
            SelectedProfilesAbstractModel profileDetails = new SelectedProfilesAbstractModel(selectedProfileModels);
            string message = string.Format(TranslationMappings.DeleteConfirmation_Message,
                                    profileDetails.GetMessage());
            var confirmation = new VPNProfileDeletionConfirmationDialogViewModel(true, true, true, profileDetails.GetMessage());
            // ShowDialog blocks until the dialog closes, so the checkbox state and Result read
            // below are final.
            new VPNProfileDeletionConfirmationDialog(confirmation) { Owner = Application.Current.MainWindow }.ShowDialog();
            // deleteMode is read by RemoveProfile when the confirmation message comes back. It
            // must be stored before the message is sent.
            this.deleteMode = confirmation.DeleteCredentialsChecked ? VPNProfileDeleteMode.DeleteCredentials : VPNProfileDeleteMode.KeepCredentials;
            var result = confirmation.Result;
            Common.Helpers.ClientMessaging.SendMessage(new ConfirmationDialogUpdate(result));
        }
        private bool CanExecuteDoDeleteVPNProfile(object param)
        {
            return true;
        }

        private void RemoveProfile()
        {
            // The profile to remove comes from a freshly built selection view's current item. The
            // properties model is taken before removal so the view can return to it afterwards.
            VPNProfileModel selectedprofile = (VPNProfileModel)this.CreateSelectedProfileCollection().CurrentItem;
            VPNProfileModel currentviewmodel = (VPNProfileModel)this.CollectionViewListener.GetDataContextForProperties();
            // Next and previous links are set on the properties model before the list changes
            // under it.
            currentviewmodel.ConfigureNextAndPrevious();

            // The provider is called only for a non-null selection, and the list is changed only
            // when the provider reports success. On false, nothing here changes.
            if (selectedprofile != null && this.profileProvider.RemoveProfile(selectedprofile, this.deleteMode))
            {
                ((VPNProfileModel[])this.SelectedProfileCollection.SourceCollection).FirstOrDefault(model => model.VPNProfileConfig.ID == selectedprofile.VPNProfileConfig.ID).VPNProfileConfig.ID = 0;
                // Removing raises CollectionChanged, which recomputes the default profile and
                // regroups the view through TabVPNViewModel_CollectionChanged.
                this.VpnProfilesList.Remove(selectedprofile);

                // Restores the properties model as current, since removal may have moved the
                // view's current item.
                this.VpnProfileCollection.MoveCurrentTo(currentviewmodel);
            }
        }
        #endregion DeleteVPNProfile

        #region ImportVPNProfile
        private void ImportVPNProfile(object _addProfilePage)
        {
            var vpnImportExportfileDialog = new Microsoft.Win32.OpenFileDialog();
            vpnImportExportfileDialog.Filter = "VPN Profile items (*.vpnp)|*.vpnp";
            vpnImportExportfileDialog.AddExtension = true;

            // The dialog is owned by the window that hosts the page, so it opens modal over that
            // window.
            var owner = Window.GetWindow(ViewElementHelpers.GetWindow((AddVpnProfilePage)_addProfilePage));
            bool? result = vpnImportExportfileDialog.ShowDialog(owner);

            // Only a confirmed dialog whose file still exists goes on. Cancel or a missing file
            // does nothing.
            if ((result == true) && File.Exists(vpnImportExportfileDialog.FileName))
            {
                try
                {
                    ClientConfigurationHelper2.UpdateStatus("Importing VPN profile from " + vpnImportExportfileDialog.FileName, false);

                    //Import the profile
                    VPNProfileModel importedProfile = LocalConfiguration.ImportVPNProfile(vpnImportExportfileDialog.FileName);
                    // The profile is stored before the edit page opens, so it exists even if the
                    // user leaves that page.
                    LocalConfiguration.InsertVPNProfile(importedProfile);

                    //Decrypt user name before displaying the editing page
                    if (importedProfile.VPNProfileConfig.ProtectedUserName != null && importedProfile.VPNProfileConfig.ProtectedUserName.Length > 0)
                    {
                        // Only a non-empty protected name is decrypted. Otherwise Username keeps
                        // whatever the import produced.
                        importedProfile.VPNProfileConfig.Username = Common.Helpers.StringCipher.Decrypt(importedProfile.VPNProfileConfig.ProtectedUserName);
                    }

                    //Open the profile "edit" page
                    ((AddVpnProfilePage)_addProfilePage).ViewModel.UpdateProfileContext(this, importedProfile);
                    OnProfilePropertyEdit((AddVpnProfilePage)_addProfilePage, (VPNProfileModel)this.CollectionViewListener.GetDataContextForProperties());
                }
                catch (InvalidOperationException ie)
                {
                    //error when de-serializing
                    log.Error("De-serialization Error!!!");
                    // An InvalidOperationException is reported as an invalid profile file. Its
                    // catch must come before the general Exception one, which would otherwise take
                    // it first.
                    log.Error(ie.Message, ie.StackTrace);
                    // Environment.NewLine is the only format argument passed to the localized
                    // template.
                    string message = string.Format(TranslationMappings.VPNProfile_Import_InValid_Message, Environment.NewLine);
                    ClientMessaging.DisplayClientErrorMessageAsync(StatusCode.FileNotFound, message);
                }
                catch (Exception e)
                {
                    log.Error(e.StackTrace);
                    // Any other failure during import, insert or decrypt is shown to the user as
                    // file not found.
                    ClientMessaging.DisplayClientErrorMessageAsync(StatusCode.FileNotFound, TranslationMappings.Client_Error_File_Not_Found);
                }
            }
        }

        private bool CanExecuteImportVPNProfile(object param)
        {
            return true;
        }

        #endregion


        #region ExportVPNProfile

        private void ExportVPNProfile()
        {
            var vpnImportExportfileDialog = new Microsoft.Win32.SaveFileDialog();
            vpnImportExportfileDialog.Filter = "VPN Profile items (*.vpnp)|*.vpnp";
            vpnImportExportfileDialog.AddExtension = true;
            // SelectedVPNProfile is used without a null check. The command's CanExecute only
            // allows this to run when it is non-null.
            vpnImportExportfileDialog.FileName = this.SelectedVPNProfile.Description ?? "New VPN Profile";

            // The dialog is owned by the window that holds the collection listener's view.
            bool? result = vpnImportExportfileDialog.ShowDialog(Window.GetWindow(ViewElementHelpers.GetWindow(this.CollectionViewListener.View)));

            if (result == true)
            {
                //Get a copy of the selected VPNConnectionModel, so the listed one keeps its certificate
                VPNProfileModel selectionVPNConnectionModel = this.SelectedVPNProfile.Clone() as VPNProfileModel;

                //Do not export the client certifictes.
                selectionVPNConnectionModel.VPNProfileConfig.SetCertificate(null);

                // The clone without its certificate is what gets written. The listed model is left
                // unchanged.
                LocalConfiguration.ExportVPNProfile(selectionVPNConnectionModel, vpnImportExportfileDialog.FileName);

                ClientConfigurationHelper2.UpdateStatus("Exported VPN profile to " + vpnImportExportfileDialog.FileName, false);

                // Receives the full path the user chose in the save dialog.
                GetWorkingFolderWithDialog(vpnImportExportfileDialog.FileName);
            }

        }

        private bool CanExecuteExportVPNProfile()
        {
            // False when nothing is selected, or when several are selected and none has the
            // connected ID (see SelectedVPNProfile).
            return this.SelectedVPNProfile != null;
        }

        #endregion

        #region DesktopShortcut
        private void CreateDesktopShortcut(object o)
        {
            // Icons are made for every model in the selection before the background task starts.
            // The task only creates the links.
            SelectedProfilesAbstractModel selectedProfiles = new SelectedProfilesAbstractModel((IEnumerable<VPNProfileModel>)this.SelectedProfileCollection.SourceCollection);
            string iconDir = ShortCutHelpers.CreateIcons(selectedProfiles.SelectedVPNConnectionModels);
            string dir = ShortCutHelpers.GetDesktopFolderPath();
            Action action = delegate ()
            {
                // Opened without initial ownership under the name MainViewModel uses. WaitOne(0)
                // tries to take it without waiting and returns false if another holder has it.
                var mutex = new System.Threading.Mutex(false, MainApp.ViewModel.MainViewModel.MUTEX_NAME);
                bool mutexTaken = false;
                try
                {
                    mutexTaken = mutex.WaitOne(0);
                }
                catch (System.Threading.AbandonedMutexException abandonedMutexEception)
                {
                    //If the program quits unexpectedly the mutex will never release.
                    //This is when we recover from the mutex being abandoned.
                    log.Error(abandonedMutexEception, "Mutex was abandoned (This usually occurs when the program ends unexpectedly)");

                    // After AbandonedMutexException the handle is closed and reopened by name, and
                    // one more immediate WaitOne is tried.
                    mutex.Close();
                    mutex = new System.Threading.Mutex(false, MainApp.ViewModel.MainViewModel.MUTEX_NAME);
                    mutexTaken = mutex.WaitOne(0);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Ex");
                }
                finally
                {
                    // The finally block runs whatever happened above, so shortcuts are created
                    // whether or not the mutex was taken. The current handle value goes into their
                    // /mutex_handle argument.
                    ShortCutHelpers.CreateShortcuts(iconDir, dir, "" + " /mutex_handle:" + mutex.Handle.ToInt32());
                    // A Mutex can be released only by the thread that owns it. Taking, releasing
                    // and closing all happen inside this one delegate, so they share a thread.
                    if (mutexTaken)
                        mutex.ReleaseMutex();
                    mutex.Close();
                }
            };
            Task task = new Task(action);
            task.Start();
            // Wait blocks the calling thread until the shortcuts exist, so the status line below
            // reports a finished step.
            task.Wait();
            ClientConfigurationHelper2.UpdateStatus(System.Windows.Application.Current.FindResource("VPN_Message_ShortCut_ShortCutAddedToDesktop") as string, false);
        }

        private bool CanExecuteCreateDesktopShortcut(object param)
        {
            // Requires the current selection item to be a profile model. With several selected,
            // the shortcut still covers every selected model.
            return this.SelectedProfileCollection.CurrentItem as VPNProfileModel != null;
        }
        #endregion DesktopShortcut

        #region StartMenuShortcut
        private void CreateStartMenuShortcut(object o)
        {
            // The same sequence as CreateDesktopShortcut, differing only in the target folder and
            // the status text shown.
            SelectedProfilesAbstractModel selectedProfiles = new SelectedProfilesAbstractModel((IEnumerable<VPNProfileModel>)this.SelectedProfileCollection.SourceCollection);
            string iconDir = ShortCutHelpers.CreateIcons(selectedProfiles.SelectedVPNConnectionModels);
            string dir = ShortCutHelpers.GetStartMenuFolderPath();
            Action action = delegate ()
            {
                // The same named mutex is used, so desktop and start menu shortcut creation follow
                // the same ownership rules.
                var mutex = new System.Threading.Mutex(false, MainApp.ViewModel.MainViewModel.MUTEX_NAME);
                bool mutexTaken = false;
                try
                {
                    mutexTaken = mutex.WaitOne(0);
                }
                catch (System.Threading.AbandonedMutexException abandonedMutexEception)
                {
                    //If the program quits unexpectedly the mutex will never release.
                    //This is when we recover from the mutex being abandoned.
                    log.Error(abandonedMutexEception, "Mutex was abandoned (This usually occurs when the program ends unexpectedly)");

                    mutex.Close();
                    mutex = new System.Threading.Mutex(false, MainApp.ViewModel.MainViewModel.MUTEX_NAME);
                    mutexTaken = mutex.WaitOne(0);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Ex");
                }
                finally
                {
                    // Runs whether or not the mutex was taken, passing the current handle value in
                    // the shortcut argument.
                    ShortCutHelpers.CreateShortcuts(iconDir, dir, "" + " /mutex_handle:" + mutex.Handle.ToInt32());
                    if (mutexTaken)
                        mutex.ReleaseMutex();
                    mutex.Close();
                }
            };
            Task task = new Task(action);
            task.Start();
            task.Wait();
            // Reached only after task.Wait() returns.
            ClientConfigurationHelper2.UpdateStatus(System.Windows.Application.Current.FindResource("VPN_Message_ShortCut_ShortCutAddedToStartMenu") as string, false);
        }

        private bool CanExecuteCreateStartMenuShortcut(object param)
        {
            // The same test as the desktop variant: the selection's current item must be a profile
            // model.
            return this.SelectedProfileCollection.CurrentItem as VPNProfileModel != null;
        }
        #endregion StartMenuShortcut

        #region CloneProfileConnection
        private void CloneToVpnProfile(object _addProfilePage)
        {
            // SelectedVPNProfile is cloned, so with several selected only the one matching the
            // connected ID is copied.
            VPNProfileModel connectionModel = SelectedVPNProfile.Clone() as VPNProfileModel;
            connectionModel.Description = (string)System.Windows.Application.Current.FindResource("VPN_Copied");
            // The copy is saved as a new profile, not over the one it was copied from.
            connectionModel.VPNProfileConfig.ID = 0;
            // Marked as not being edited, so the copy is treated as a new entry rather than an
            // edit of the source.
            connectionModel.SetEditing(false);
            AddVpnProfilePage addProfilePage = (AddVpnProfilePage)_addProfilePage;
            // The page's CloneVpnProfileAdmin checkbox chooses between the page's clone path and
            // the plain context update.
            if (addProfilePage.ViewModel.CloneVpnProfileAdmin.Checked)
            {
                addProfilePage.ViewModel.CloneToVpnProfile(this, connectionModel);
            }
            else
            {
                addProfilePage.ViewModel.UpdateProfileContext(this, connectionModel);
            }
            // The copy itself goes to OnProfilePropertyEdit. Other callers pass the listener's
            // properties model instead.
            OnProfilePropertyEdit(addProfilePage, connectionModel);
        }

        #endregion CloneProfileConnection

        /// <summary>
        /// Gets a value indicating whether or not a VPN profile is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [connection selected]; otherwise, <c>false</c>.
        /// </value>
        public bool IsVPNProfileSelected
        {
            //We can't have accidental connect actions by having enabled false or the VPN Menu , System Tray
            // and the Import Shortcut keys won't be handled. Here only enable the profile for which we get the connected status.
            // ViewCommandBackup code will check the enabled status to see if we should do some action.
            get { return this.IsConDisconToggleChecked; }
            // Writes take effect only while the toggle is checked. Example: toggle true, set
            // false: the shared field becomes false, so IsConDisconToggleChecked also reads false.
            // With the toggle false, a set does nothing.
            set
            {
                if (this.IsConDisconToggleChecked)
                {
                    // Writes the same field as IsConDisconToggleChecked, but raises the change
                    // under this property's name only.
                    this.Set("IsVPNProfileSelected", ref isConDisconVPNMenuItemChecked, value);
                    this.RaisePropertyChanged("IsConDisconVPNConnected");
                    if ((this.selectedProfileModel != null) && (connectionHelper.IsVPNConnected))
                    {
                        // While a VPN is connected, the new value is copied into
                        // selectedProfileModel's isDefaultProfile field. The change is raised
                        // under the IsVPNProfileSelected name.
                        this.Set("IsVPNProfileSelected", ref selectedProfileModel.isDefaultProfile, isConDisconVPNMenuItemChecked);
                    }
                }
            }
        }


        /// <summary>
        /// Backing for the Connect menu item enabled state
        /// </summary>
        public bool ConnectMenuItemEnabled { get { return this.isConnDisconnVPNMenuItemEnabled; } set { this.Set("ConnectMenuItemEnabled", ref isConnDisconnVPNMenuItemEnabled, value); } }


        /// <summary>
        /// Backing for the Disconnect menu item enabled state
        /// </summary>
        public bool DisconnectMenuItemEnabled
        {
            get { return this.isDisconnectMenuItemEnabled; }
            // MvvmLight's Set raises PropertyChanged only when the value actually changes.
            set { this.Set("DisconnectMenuItemEnabled", ref isDisconnectMenuItemEnabled, value); }
        }

        /// <summary>
        /// Backing for the Connect/Disconnect toggle state
        /// </summary>
        public bool IsConDisconToggleChecked
        {
            get { return this.isConDisconVPNMenuItemChecked; }
            // After Set, the change is also raised for IsVPNProfileSelected (same field) and both
            // menu flags. Bindings to those refresh even when the flags themselves were not
            // written.
            set { this.Set("IsConDisconToggleChecked", ref isConDisconVPNMenuItemChecked, value); this.RaisePropertyChanged("IsVPNProfileSelected"); this.RaisePropertyChanged("ConnectMenuItemEnabled"); this.RaisePropertyChanged("DisconnectMenuItemEnabled");}
        }


        /// <summary>
        /// Provides the ID of the connected VPN profile.
        /// </summary>
        public int ConnectedVPNProfileID
        {
            get { return this.connectedVPNProfileId; }
            // Zero clears the tracked connection. VPNStatusChanged resets it that way, which stops
            // later Disconnected events from counting.
            set { this.Set("ConnectedVPNProfileID", ref connectedVPNProfileId, value); }
        }

        /// <summary>
        /// Provides the context of the VPN profile the user is connected to.
        /// </summary>
        public VPNProfileContext ConnectedVPNProfileContext
        {
            get { return this.connectedProfileContext; }
            set { this.Set("ConnectedVPNProfileContext", ref connectedProfileContext, value); }
        }

        /// <summary>
        /// Provides the name of the connected VPN profile.
        /// </summary>
        public string ConnectedVPNProfileName
        {
            get { return this.connectedProfileName; }
            set { this.Set("ConnectedVPNProfileName", ref connectedProfileName, value); }
        }

        /// <summary>
        /// Called when the native api (started from VPN Service) sends a vpn status request.  Handles dispatching the viewmodel thread to process UI request.
        /// </summary>
        /// <param name="vpnServiceStatus">VPNStatus</param>
        public void VPNStatusChanged(IVPNServiceStatus vpnServiceStatus)
        {
            //Disconnected counts only after this app asked for a connection, otherwise it could be a restoring state, if so don't update UI
            if ((vpnServiceStatus.ConnectState == VPNServiceStatusConnectState.Disconnected && this.connectedVPNProfileId > 0) || vpnServiceStatus.ConnectState == VPNServiceStatusConnectState.Connected)
            {
                {
                    // Only Connected or a tracked Disconnected reaches this point. Every other
                    // state is ignored, including a Disconnected with no tracked profile ID.
                    bool connectionSuccessful = vpnServiceStatus.ConnectState == VPNServiceStatusConnectState.Connected;
                    if (connectionSuccessful)
                    {
                        {
                            ClientMessaging.SendMessage(new ConnectionSuccessful());


                            string title = (string)System.Windows.Application.Current.FindResource("VPN_Message_Description_ConnectionSuccessfulToast");

                            string content = (string)System.Windows.Application.Current.FindResource("VPN_Message_Body_ConnectionSuccessful");
                            // The profile name recorded in ConnDisconnVPN is placed in the
                            // localized message body.
                            string toastContent = string.Format(content, this.ConnectedVPNProfileName);

                            ClientMessaging.SendMessage(new ShowToastMessage(NACToast.INIT.DISMISSAFTERXWITHFADING, title, toastContent, 2500));
                        }
                    }
                    else if (!ClientConfigurationHelper2.Config.Restoring && !ClientMessaging.ManualVPNDisconnectRequested)
                    {
                        {
                            ClientMessaging.SendMessage(new ConnectionUnsuccessful());
                            ClientMessaging.SendMessage(new ShowToastMessage(NACToast.INIT.DISMISSWITHBUTTON, "Connection failed", string.Format("Your connection to {0} was unable to establish an encrypted session", this.ConnectedVPNProfileName)));
                            // A non-zero IsError also sends ConnectionError, which this instance
                            // handles in HandleConnectionError.
                            if (vpnServiceStatus.IsError != 0)
                                ClientMessaging.SendMessage(new ConnectionError());
                            // Clearing the ID here means a repeated Disconnected status will not
                            // produce a second failure report.
                            ConnectedVPNProfileID = 0;
                        }
                    }
                }

                // The connection helper is also taken when the profiles are loaded.
                if (this.connectionHelper == null)
                {
                    this.connectionHelper = ClientMessaging.ConnectionHelper;
                }

                //It's possible we can have the status event in background thread.
                //So check and invoke this on UI Dispatcher
                if (!DispatcherHelper.UIDispatcher.CheckAccess())
                {
                    var _currentVPNStatus = vpnServiceStatus.ConnectState;
                    // BeginInvoke queues the update without waiting. The state is copied to a
                    // local first, so the delegate uses the value reported now.
                    DispatcherHelper.UIDispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal, (Action)delegate ()
                        {
                            if (_currentVPNStatus == VPNServiceStatusConnectState.Connected)
                            {
                                // When the queued update finally runs, a Connected status is
                                // applied only if the helper still reports a connection. A
                                // disconnect in the meantime leaves the flags untouched.
                                if (!this.connectionHelper.IsVPNConnected)
                                    return;

                                this.DisconnectMenuItemEnabled = true;
                                this.ConnectMenuItemEnabled = false;
                                this.IsConDisconToggleChecked = true;
                            }
                            else
                            {
                                this.ConnectedVPNProfileID = 0;
                                this.DisconnectMenuItemEnabled = false;
                                this.ConnectMenuItemEnabled = true;
                                this.IsConDisconToggleChecked = false;
                            }
                        });
                }
                else
                {
                    // On the UI thread the flags are set at once, without rechecking
                    // IsVPNConnected.
                    if (vpnServiceStatus.ConnectState == VPNServiceStatusConnectState.Connected)
                    {
                        this.DisconnectMenuItemEnabled = true;
                        this.ConnectMenuItemEnabled = false;
                        this.IsConDisconToggleChecked = true;
                    }
                    else
                    {
                        this.ConnectedVPNProfileID = 0;
                        this.DisconnectMenuItemEnabled = false;
                        this.ConnectMenuItemEnabled = true;
                        this.IsConDisconToggleChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the ConnectToProfileById event.
        /// </summary>
        /// <param name="id">The id of the profile to connect to.</param>
        private void ConnectToProfileById(int id)
        {
            // Only when no VPN is connected. Otherwise a warning is shown, unless the ID is the
            // shared-configuration one.
            if (!this.connectionHelper.IsVPNConnected)
            {
                VPNProfileContext context;
                var profiles = LocalConfiguration.GetVPNProfiles();
                // Tuple layout as used here: Item2 is compared with the ID, Item1 is the context
                // and Item3 the configuration used to build the model. If no ID matches, nothing
                // happens.
                var l_FirstProfile = profiles.FirstOrDefault(p =>
                {
                    bool result = p.Item2 == id;
                    if (result)
                        context = p.Item1;
                    return result;
                });
                if (l_FirstProfile != null)
                {
                    VPNProfileModel l_Model = LocalConfiguration.ConstructVPNProfileModelFromConfiguration(l_FirstProfile.Item3, l_FirstProfile.Item1);
                    if (l_Model == null) return;
                    // A profile whose DefaultSettings has no value is dropped without a message.
                    if (l_Model.VPNProfileConfig.Configuration.DefaultSettings.HasValue == false) return;
                    SetProfileSelectedAndTryToConnectInDispatcher(l_Model, this);
                }
            }
            else
            {
                var id_p = id.ToString();
                // The ID is compared as a string with DNSHelper.SHARED_CONFIG_VPN_PROFILE_ID. Only
                // that ID suppresses the warning.
                if (id_p.Equals(DNSHelper.SHARED_CONFIG_VPN_PROFILE_ID) == false)
                {
                    System.Windows.MessageBox.Show((string)System.Windows.Application.Current.FindResource("VPN_ProfileMissingEventTriggered_Message"), Obsavio.NetworkAccessClient.Common.Styling.Languages.Resources.ProgramTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        private void HandleConnectionError(ConnectionError msg)
        {
            // The message is built and sent on the UI thread, whichever thread delivered the
            // ConnectionError.
            CrossThreadUtilities.InsureUIThread(() =>
            {
                // get the context and type so we can display the correct message
                VPNProfileContext context = ClientMessaging.ConnectionHelper.LastConnectedVpnProfileContext;
                string type = ClientMessaging.ConnectionHelper.LastConnectedVpnProfileType;

                // Context and type come from the connection helper's last connected profile, so
                // the text matches the attempt that failed, not the current selection.
                Message message = new Message.MessageBuilder().LoadMessageBuilder(Message.MDC_CONNECTION_FAILED, context.ToString(), type)
                .AddButton(Message.LOG_BUTTON)
                .AddButton(Message.VIEW_STATUS_BUTTON)
                .AddButton(Message.APPROVE_BUTTON, null, true)
                .Build();
                message.OriginalPage = STPDisplay.System;
                // Actions are attached after Build and before sending, so the message is complete
                // when listeners receive it.
                message.ApprovedAction = () => ClientMessaging.SendMessage(new OpenLogAction());
                message.SecondaryActions[Message.VIEW_STATUS_BUTTON] = () => ClientMessaging.SendMessage(new ShowStatusScreenCommand());
                ClientMessaging.SendMessage(message);
            });
        }

        private void UnreachableDestinationAddress(object _)
        {
            // The message argument is ignored. Every UnreachableDestination message leads to the
            // same CONNECTION_FAILED disconnect.
            ClientMessaging.DisconnectMessage(_MSGS.CONNECTION_FAILED);
        }
        public string DescriptionText
        {
            get
            {

                if (this.ProfileFilter != null)
                {
                    // IndexOf with a string argument compares culture-sensitively. The result runs
                    // from the first occurrence of the localized label to the end, label included.
                    // Example: label found at index 10 returns everything from index 10 on.
                    var location = this.ProfileFilter.IndexOf((string)System.Windows.Application.Current.FindResource("Filter_Description"));
                    if (location >= 0)
                    {
                        return this.ProfileFilter.Substring(location);
                    }
                    else
                    {
                        return "";
                    }
                }
                // A null filter, or one without the label, gives an empty string rather than null.
                return "";
            }
        }
        public string ServerAddressText
        {
            get
            {
                if (this.ProfileFilter != null)
                {
                    // The same extraction as DescriptionText, keyed on the server address header
                    // resource.
                    var location = this.ProfileFilter.IndexOf((string)System.Windows.Application.Current.FindResource("VPNProfile_Header_ServerAddress"));
                    if (location >= 0)
                    {
                        return this.ProfileFilter.Substring(location);
                    }
                    else
                    {
                        return "";
                    }
                }
                return "";
            }
        }

        #region ConnectDisconnVPN

        private void ConnDisconnVPN()
        {
            if (this.IsConDisconToggleChecked)
            {
                // Disconnect path. The manual-disconnect flag is set before DisconnectFromVPN, so
                // the status event that follows skips the failure toast in VPNStatusChanged.
                LocalConfiguration.ClearSuppressDialogSettings();
                // Stick this in the common helper part too, the NACAdmin mainviewmodel also calls this. 
                // It will then launch the app if we respond with toast.
                ClientMessaging.ManualVPNDisconnectRequested = true;
                //Back to the vpn profile list.
                ClientMessaging.SendMessage(new ShowVPNProfileList(true));
                 ClientMessaging.ConnectionHelper.DisconnectFromVPN();
            }
            else
            {
                if (this.VpnProfileCollection != null)
                {
                    log.Debug("TabVPN   LET US CONNECT VPN FROM UI MAIN WINDOW");
                    //VPN is not yet connected. Connect!
                    VPNProfileModel profileModel = this.VpnProfileCollection.CurrentItem as VPNProfileModel;
                    // With no current profile model, nothing happens and no message is shown.
                    if (profileModel != null)
                    {
                        // A profile already stored in LocalConfiguration.SelectedVPNProfile is
                        // kept. Only an empty one is filled with the current item.
                        if (LocalConfiguration.SelectedVPNProfile == null)
                             LocalConfiguration.SelectedVPNProfile = profileModel;

                            // An unsupported server version goes to the version check page instead
                            // of connecting.
                            if (ClientConfigurationHelper2.IsSupportedServerVersion)
                            {       //user cannot connect without Authentication!
                                if (Common.Helpers.ClientConfigurationHelper2.NeedsAuthentication)
                                {
                                    log.Debug("TabVPN   WE  NEED AUTHENTICATION, connecting because I already have a license!");
                                    // ID, context and name are recorded before Connect. A
                                    // Disconnected status that follows is then treated as a failed
                                    // attempt and can name the profile in its toast.
                                    this.ConnectedVPNProfileID = profileModel.Id;
                                    this.ConnectedVPNProfileContext = profileModel.Context;
                                    this.ConnectedVPNProfileName = profileModel.Description;
                                    // Cleared so a failure of this attempt is reported, even if an
                                    // earlier disconnect was manual.
                                    ClientMessaging.ManualVPNDisconnectRequested = false;
                                    ClientMessaging.ConnectionHelper.Connect(profileModel.VPNProfileConfig);
                                }
                                else
                                {
                                    log.Debug("TabVPN   WE  DON'T NEED AUTHENTICATION");
                                 
                                    // When no connection is made, the branch depends on whether
                                    // installed profiles are found.
                                    if (ClientConfigurationHelper2._DVContainsInstalledProfiles())
                                    {
                                        ClientMessaging.NotifyUserOfAuthenticationProfile();
                                    }
                                    else
                                        Common.Helpers.ClientMessaging.ProcessPotentialAuthenticationResponse();

                                }
                            }
                            else
                            {
                                Common.Helpers.ClientMessaging.ShowVersionCheckPage();
                            }
                    }
                }
                else
                {
                    log.Debug("TabVPN   LET US QUIT")
;
                    // Reached only when VpnProfileCollection is null. The error box is owned by
                    // the properties dialog.
                    System.Windows.MessageBox.Show(this.profilePropertiesDialog, (string)System.Windows.Application.Current.FindResource("VPN_ProfileMissingTryAgain_Message"), (string)System.Windows.Application.Current.FindResource("VPN_ProfileErrorShort"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private bool CanConnDisconnVPN()
        {
            return true;
        }

        #endregion ConnectDisconnVPN

        private void TabVPNViewModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove or clear once the profiles are loaded. Without a
            // ListCollectionView default view, the whole step is skipped.
            ListCollectionView collectionView = CollectionViewSource.GetDefaultView(VpnProfilesList) as ListCollectionView;
            if (collectionView != null)
            {
                // The default-profile helper sees the whole list after each change, before the
                // view refreshes.
                EnterpriseMigrationHelper.AddOrUpdateDefaultProfile(VpnProfilesList);
                collectionView.Refresh();
                collectionView.GroupDescriptions.Clear();
                // Grouping is reset to the first prototype description only, so that list must
                // hold at least one entry.
                collectionView.GroupDescriptions.Add(this.prototypeGroupDescriptions[0]);
            }
        }

        private void HandleVPNProfileChanged()
        {
            // The model matching the connected ID gets the default marker. Example: connected 4,
            // with model 2 marked IsDefault: both end with IsDefault false, and model 4 gets
            // isDefaultProfile true.
            VPNProfileModel profileModel = this.VpnProfilesList.FirstOrDefault(model => model.VPNProfileConfig.ID == this.ConnectedVPNProfileID);
            if (profileModel != null)
            {
                profileModel.IsDefault = false;
                profileModel.SetModelAsDefault(false);
                foreach (VPNProfileModel connectionModel in this.VpnProfilesList)
                {
                    if (connectionModel.IsDefault)
                    {
                        connectionModel.IsDefault = false;
                        connectionModel.SetModelAsDefault(false);
                    }
                }
                if (!profileModel.isDefaultProfile)
                    profileModel.isDefaultProfile = true;
            }

            // Raised even when no model matches, so bindings to the toggle state re-read it after
            // every selection change.
            this.RaisePropertyChanged("IsVPNProfileSelected");
        }

        private void UpdateProfileFilter()
        {
        }

        private void OnProfilePropertyEdit(System.Windows.Controls.Page addProfilePage, VPNProfileModel profileModel)
        {
            //Clear the search box if there is anything
            this.ClearFilter();
            ((MainWindow)this.CollectionViewListener.View).GridPageScollView.Content = addProfilePage;
        }

        private void VPNProfileSelectionChanged(VPNProfileModel oldValue, VPNProfileModel newValue)
        {
            this.ValidateVPNProfileSelection(oldValue, newValue);
            // CheckDefaultProfile runs only if some model's IsDefault differs from its config, and
            // that config has DefaultSettings true or IsDefault true.
            if (this.VpnProfilesList.Any(p => (p.IsDefault != p.VPNProfileConfig.IsDefault) && (p.VPNProfileConfig.Configuration.DefaultSettings == true || p.VPNProfileConfig.IsDefault == true)))
                CheckDefaultProfile();
        }
        private void ClearFilter()
        {
            FilterHelper filterHelper = this.CollectionViewListener.FilterHelper;

            if (filterHelper != null)
            {
                // Property names are used longest first. A name that ends with a shorter one is
                // removed whole before the shorter token could cut part of it.
                var vpnProperties = typeof(VPNProfile).GetProperties();
                //Get all the properties for VPNProfile
                var propertiesOrderedByLength = vpnProperties.OrderByDescending(info => info.Name.Length);
                foreach (var property in propertiesOrderedByLength)
                {
                    this.ProfileFilter = this.ProfileFilter.Replace(property.Name + Common.Helpers.TranslationMappings.FILTER_TYPE, "");
                }
            }
            // The filter ends empty whether or not a FilterHelper exists.
            this.ProfileFilter = "";
        }
        #region Private Support Methods

        private void ReapplyVPNProfileFilter(string propertyName)
        {
            // While the filter is locked, the view's filter is set again to a plain match.
            // Assigning it makes the view evaluate every item anew.
            if (!this.UpdateProfileFilterIfUnlocked())
                this.VpnProfileCollection.Filter = item => this.IsMatchingVpnProfileFilter(item as VPNProfileModel);
        }

        private bool IsMatchingVpnProfileFilter(VPNProfileModel profileModel)
        {
            // A null model or null filter never matches. The connected profile passes whatever the
            // filter text; any other profile passes only if FilterHelper matches its config.
            // Example: connected ID 2 keeps profile 2 listed under a filter that hides it
            // otherwise.
            return profileModel != null && this.ProfileFilter != null && (profileModel.VPNProfileConfig.ID == this.ConnectedVPNProfileID || this.CollectionViewListener.FilterHelper.IsMatchingFilter(profileModel.VPNProfileConfig, this.ProfileFilter));
        }

        private bool UpdateProfileFilterIfUnlocked()
        {
            // When locked, it returns false without touching the filter, so
            // ReapplyVPNProfileFilter reassigns the view's filter instead.
            if (this.IsFilterLocked)
                return false;

            UpdateProfileFilter();
            return true;
        }
        #endregion Private Support Methods
    }
}
