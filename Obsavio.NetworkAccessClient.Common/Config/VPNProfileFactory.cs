using System;
using System.IO;
using System.Xml.Serialization;

using NLog;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// The profile XML of a VPN client configuration, as far as a VPNProfile takes it (its name, server and authentication method).
    /// </summary>
    [XmlRoot("VPNProfile")]
    public class XMLVPNProfile
    {
        public string Name { get; set; }

        public string ServerAddress { get; set; }

        public XMLVPNProfileAuthenticationMethod AuthenticationMethod { get; set; }
    }

    /// <summary>
    /// Builds a VPNProfile from the profile XML of a VPN client configuration.
    /// </summary>
    public class VPNProfileFactory
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null, and logged, when the text is no profile XML (such as the error body or empty text
        /// of a failed fetch).
        /// </summary>
        public VPNProfile CreateVPNProfileFromConfig(string config, int autoconnect, VPNProfileContext profileContext)
        {
            XMLVPNProfile xmlProfile;
            try
            {
                using (var reader = new StringReader(config ?? ""))
                    xmlProfile = (XMLVPNProfile)new XmlSerializer(typeof(XMLVPNProfile)).Deserialize(reader);
            }
            catch (InvalidOperationException e)
            {
                _logger.Error(e, "The VPN client configuration holds no profile");
                return null;
            }

            return new VPNProfile { Name = xmlProfile.Name, ServerAddress = xmlProfile.ServerAddress, AuthType = GetAuthType(xmlProfile.AuthenticationMethod), Context = profileContext };
        }

        /// <summary>
        /// UserPasswordX509 needs the certificate as X509 does; its credentials are asked for at connect.
        /// </summary>
        private static VPNAuthType GetAuthType(XMLVPNProfileAuthenticationMethod method)
        {
            switch (method)
            {
                case XMLVPNProfileAuthenticationMethod.UserPassword:   return VPNAuthType.UserPassword;
                case XMLVPNProfileAuthenticationMethod.ObsavioLicense: return VPNAuthType.Obsavio;
                case XMLVPNProfileAuthenticationMethod.SAML:           return VPNAuthType.SAML;
                default:                                               return VPNAuthType.X509;
            }
        }
    }
}
