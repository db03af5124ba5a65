using System;
using System.IO;
using System.Xml.Serialization;
using NLog;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.UI.Model;

namespace MainApp
{
    /// <summary>
    /// VPN profile files (.vpnp): one profile, its VPNProfile written as XML.
    /// </summary>
    public static class VPNProfileImportExport
    {
        private static Logger logger = LogManager.GetLogger("VPNProfileImportExport");

        /// <summary>
        /// The profile that the file holds; InvalidOperationException when it holds none.
        /// </summary>
        public static VPNProfile ReadProfileFile(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return (VPNProfile)new XmlSerializer(typeof(VPNProfile)).Deserialize(stream);
        }

        public static void WriteProfileFile(VPNProfile profile, string path)
        {
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(VPNProfile)).Serialize(stream, profile);
        }

        /// <summary>
        /// Stores the file's profile as a new profile of the context; null when the file cannot be
        /// read or holds no profile.
        /// </summary>
        public static VPNProfileModel ImportProfileFromFile(string path, VPNProfileContext context)
        {
            try
            {
                VPNProfile profile = ReadProfileFile(path);
                profile.Context = context;
                var model = new VPNProfileModel(profile);
                new VPNProfileProvider().CreateProfile(model);
                logger.Info("Imported '{0}' as {1} profile {2}", path, context, model.Id);
                return model;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                logger.Error(ex, "The VPN profile file '{0}' could not be imported", path);
                return null;
            }
        }
    }
}
