using System.Security.Cryptography.X509Certificates;
using Obsavio.NetworkAccessClient.Common.Config.Generic;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// The configuration part of a profile that the UI reads.
    /// </summary>
    public class VPNProfileConfiguration
    {
        /// <summary>
        /// No value means the profile's configuration does not say whether it is the default.
        /// </summary>
        public bool? DefaultSettings { get; set; }
    }

    /// <summary>
    /// One stored VPN profile. ID and Context say where VPNProfiles keeps it; the [RegMap] members
    /// are the values of its sub-key.
    /// </summary>
    public class VPNProfile
    {
        public VPNProfile()
        {
            RegistryMapping.Init(this);
        }

        public int ID { get; set; }

        public VPNProfileContext Context { get; set; }

        public VPNProfileConfiguration Configuration { get; set; } = new VPNProfileConfiguration();

        [RegMap(RegKeyName.VPNSettings, "Name", RegValueType.String, "")]
        public string Name { get; set; }

        /// <summary>
        /// The VPN server that the system service connects the profile to.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "ServerAddress", RegValueType.String, "")]
        public string ServerAddress { get; set; }

        [RegMap(RegKeyName.VPNSettings, "IsVisible", RegValueType.DWORD, true)]
        public bool IsVisible { get; set; }

        [RegMap(RegKeyName.VPNSettings, "IsDefault", RegValueType.DWORD, false)]
        public bool IsDefault { get; set; }

        [RegMap(RegKeyName.VPNSettings, "Username", RegValueType.String, "")]
        public string Username { get; set; }

        [RegMap(RegKeyName.VPNSettings, "ProtectedUserName", RegValueType.String, "")]
        public string ProtectedUserName { get; set; }

        [RegMap(RegKeyName.VPNSettings, "AuthType", RegValueType.DWORD, VPNAuthType.UserPassword)]
        public VPNAuthType AuthType { get; set; }

        /// <summary>
        /// With X509, a PKCS#12 file; when empty the certificate comes from the store.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "CertificateFilePath", RegValueType.String, "")]
        public string CertificateFilePath { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CertStoreLocation", RegValueType.DWORD, StoreLocation.CurrentUser)]
        public StoreLocation CertStoreLocation { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CertStoreName", RegValueType.DWORD, StoreName.My)]
        public StoreName CertStoreName { get; set; }

        [RegMap(RegKeyName.VPNSettings, "CertLookupType", RegValueType.DWORD, VPNCertLookupType.BySubject)]
        public VPNCertLookupType CertLookupType { get; set; }

        /// <summary>
        /// One or more values separated by ';', each compared with the field of CertLookupType.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "CertLookupValue", RegValueType.String, "")]
        public string CertLookupValue { get; set; }

        /// <summary>
        /// All: a certificate must match every lookup value; One: any of them.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "CertMatchPolicy", RegValueType.DWORD, VPNCertMatchPolicy.All)]
        public VPNCertMatchPolicy CertMatchPolicy { get; set; }

        /// <summary>
        /// Non-zero: when several store certificates match, the user chooses one.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "CertMultipleSelection", RegValueType.DWORD, 0)]
        public int CertMultipleSelection { get; set; }

        /// <summary>
        /// The certificate the user chose, kept by thumbprint; empty when none is.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "CertificateThumbprint", RegValueType.String, "")]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// The connection's timeouts in seconds and its retries, which the profile's properties
        /// dialog edits; 0 leaves the service's own value.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "KeepAliveTimeout", RegValueType.DWORD, 0)]
        public int KeepAliveTimeout { get; set; }

        [RegMap(RegKeyName.VPNSettings, "ConnectTimeout", RegValueType.DWORD, 0)]
        public int ConnectTimeout { get; set; }

        [RegMap(RegKeyName.VPNSettings, "RetryTimeout", RegValueType.DWORD, 0)]
        public int RetryTimeout { get; set; }

        [RegMap(RegKeyName.VPNSettings, "AccessControlTimeout", RegValueType.DWORD, 0)]
        public int AccessControlTimeout { get; set; }

        [RegMap(RegKeyName.VPNSettings, "MaxRetryAttempts", RegValueType.DWORD, 0)]
        public int MaxRetryAttempts { get; set; }

        public void SetCertificate(X509Certificate2 cert)
        {
            CertificateThumbprint = cert?.Thumbprint ?? "";
        }
    }
}
