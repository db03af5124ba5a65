using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obsavio.NetworkAccessClient.Common.UI.View;
using Obsavio.NetworkAccessClient.Common.UI.ViewModel;

namespace VPNConnector
{
    public class CGWProfileImportHelper
    {
        private static NLog.Logger dbLogger = NLog.LogManager.GetLogger("CGWProfileImportHelper");

        /// <summary>
        /// Signs in to the cloud service and imports the chosen gateways' and sites' profiles:
        /// machine profiles for an administrator, user profiles where the settings allow them.
        /// Returns the imported profiles, their string id ("Machine:4") to their name; null when
        /// the user cancelled, never an empty table, so callers must check for null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<string, string> OpenWindow()
        {
            CloudServiceLoginDialog loginDialog = new CloudServiceLoginDialog(false, false) { Owner = App.AppMainWindow };
            loginDialog.ShowDialog();
            if (loginDialog.HasCanceled || loginDialog.Session == null)
            {
                dbLogger.Info("Cloud sign-in cancelled");
                return null;
            }

            List<string> before = App.VPNProfileProvider.GetAllProfileDescriptions().Select(p => p.Item1 + ":" + p.Item2).ToList();
            bool isAdministrator = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            VPNProfileCloudServiceImportDialogViewModel importViewModel = new VPNProfileCloudServiceImportDialogViewModel(loginDialog.Session,
                isAdministrator, App.VPNProfileProvider.IsUserContextProfilesEnabled());
            new VPNProfileCloudServiceImportDialog(importViewModel) { Owner = App.AppMainWindow }.ShowDialog();
            if (importViewModel.HasCanceled)
            {
                dbLogger.Info("Cloud profile import cancelled");
                return null;
            }

            Dictionary<string, string> imported = App.VPNProfileProvider.GetAllProfileDescriptions()
                .Where(p => !before.Contains(p.Item1 + ":" + p.Item2)).ToDictionary(p => p.Item1 + ":" + p.Item2, p => p.Item3);
            dbLogger.Info("{0} profiles imported from the cloud service", imported.Count);
            return imported;
        }
    }
}
