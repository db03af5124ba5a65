using System.Linq;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Authentication types
    /// </summary>
    public enum VPNAuthType : int
    {
        /// <summary>
        /// Username/password VPN authentication
        /// </summary>
        UserPassword = 2,

        /// <summary>
        /// X509 VPN authentication
        /// </summary>
        X509 = 1,

        /// <summary>
        /// Obsavio VPN authentication
        /// </summary>
        Obsavio = 0,

        /// <summary>
        /// SAML VPN authentication
        /// </summary>
        SAML = 3
    };

    /// <summary>
    /// Verification algorithm enum
    /// </summary>
    public enum VPNAuthenticationAlgorithm : int
    {
        /// <summary>
        /// MD5
        /// </summary>
        MD5 = 1,

        /// <summary>
        /// SHA1
        /// </summary>
        SHA1 = 2,

        /// <summary>
        /// None
        /// </summary>
        None = 3,

        /// <summary>
        /// SHA256
        /// </summary>
        SHA256 = 5,

        /// <summary>
        /// SHA512
        /// </summary>
        SHA512 = 6,

        /// <summary>
        /// GCM
        /// </summary>
        GCM = 7
    }

    /// <summary>
    /// Profile availability / IPv6 Mode
    /// </summary>
    public enum VPNIPv6Mode : int
    {
        /// <summary>
        /// Prefer IPv4 and only use IPv6 if no IPv4 address is available
        /// </summary>
        LegacyIPv4 = 1,

        /// <summary>
        /// Prefer IPv6 and only use IPv4 if no IPv6 address is available
        /// </summary>
        PreferIPv6 = 0
    }

    /// <summary>
    /// Diffie-Hellman Key exchange algorithm
    /// </summary>
    public enum VPNKeyAgreementProtocol : int
    {
        /// <summary>
        /// P-256
        /// </summary>
        P256 = 1,

        /// <summary>
        /// P-384
        /// </summary>
        P384 = 2,

        /// <summary>
        /// P-521
        /// </summary>
        P521 = 3,

        /// <summary>
        /// X25519
        /// </summary>
        X25519 = 4,

        /// <summary>
        /// X448
        /// </summary>
        X448 = 5
    }

    /// <summary>
    /// Encryption algorithms
    /// </summary>
    public enum VPNEncryptionAlgorithm : int
    {
        /// <summary>
        /// AES
        /// </summary>
        AES = 4,

        /// <summary>
        /// AES 256
        /// </summary>
        AES256 = 64,

        /// <summary>
        /// AES CTR
        /// </summary>
        AESCTR = 5,

        /// <summary>
        /// AES 256 CTR
        /// </summary>
        AES256CTR = 6,

        /// <summary>
        /// Triple DES
        /// </summary>
        TripleDES = 2,

        /// <summary>
        /// Blowfish
        /// </summary>
        Blowfish = 16,

        /// <summary>
        /// CAST
        /// </summary>
        CAST = 8,

        /// <summary>
        /// DES
        /// </summary>
        DES = 32,

        /// <summary>
        /// No encryption
        /// </summary>
        None = 1
    }

    /// <summary>
    /// Address assignment for the Virtual NIC
    /// </summary>
    public enum VPNAdapterAddressAssignment : int
    {
        /// <summary>
        /// NONE
        /// </summary>
        NoManual = 0,

        /// <summary>
        /// INTDHCP
        /// </summary>
        InternalDHCP = 1,

        /// <summary>
        /// WMI
        /// </summary>
        DirectWMI = 2
    }

    /// <summary>
    /// Handling options for the Virtual NIC
    /// </summary>
    public enum VPNAdapterHandling : int
    {
        /// <summary>
        /// Enable/Disable in device manager
        /// </summary>
        EnableDisable = 0,

        /// <summary>
        /// Always on
        /// </summary>
        AlwaysOn = 1,

        /// <summary>
        /// Connect - disconnect
        /// </summary>
        ConnectDisconnect = 2
    }

    /// <summary>
    /// Log Level enum
    /// </summary>
    public enum VPNLogLevel : int
    {
        /// <summary>
        /// Info
        /// </summary>
        Info = 0,

        /// <summary>
        /// Warning
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Error
        /// </summary>
        Error = 2,

        /// <summary>
        /// Fatal
        /// </summary>
        Fatal = 3
    }

    /// <summary>
    /// Connection policy enum.
    /// </summary>
    public enum VPNConnectionPolicy : int
    {
        /// <summary>
        /// ENA
        /// </summary>
        ENA = 1,

        /// <summary>
        /// SILENT
        /// </summary>
        SILENT = 4,

        /// <summary>
        /// SMART
        /// </summary>
        SMART = 8,

        /// <summary>
        /// FW_ALWAYS_ON
        /// </summary>
        FW_ALWAYS_ON = 16
    }

    /// <summary>
    /// Connection policy to specify connection/blocking policies
    /// </summary>
    public enum VPNConnectionPolicy2 : int
    {
        /// <summary>
        /// VPN_ALWAYS_ON
        /// </summary>
        VPN_ALWAYS_ON = 2,

        /// <summary>
        /// FORCE_NAC
        /// </summary>
        FORCE_NAC = 4
    }

    /// <summary>
    /// Tunnel mode to indicate behaviors.
    /// </summary>
    public enum VPNTunnelMode : int
    {
        /// <summary>
        /// TCP Only
        /// </summary>
        TCP = 1,

        /// <summary>
        /// UDP without TCP fallback
        /// </summary>
        UDP = 2,

        /// <summary>
        /// UDP with TCP fallback
        /// </summary>
        Hybrid = 3,

        /// <summary>
        /// Optimized transport for long distance or satellite links or inactivity on the VPN
        /// </summary>
        Optimized = 64
    }

    /// <summary>
    /// Authentication algorithm for the XML profile.
    /// </summary>
    public enum XMLVPNProfileAuthenticationAlgorithm : int
    {
        /// <summary>
        /// MD5
        /// </summary>
        [System.Xml.Serialization.XmlEnum("MD5")]
        MD5 = 0,

        /// <summary>
        /// SHA1
        /// </summary>
        [System.Xml.Serialization.XmlEnum("SHA1")]
        SHA1 = 1,

        /// <summary>
        /// SHA256
        /// </summary>
        [System.Xml.Serialization.XmlEnum("SHA256")]
        SHA256 = 2,

        /// <summary>
        /// SHA512
        /// </summary>
        [System.Xml.Serialization.XmlEnum("SHA512")]
        SHA512 = 3,

        /// <summary>
        /// NONE
        /// </summary>
        [System.Xml.Serialization.XmlEnum("None")]
        None = 4
    }

    /// <summary>
    /// Transport mode for the XML profile.
    /// </summary>
    public enum XMLVPNProfileTransportMode : int
    {
        /// <summary>
        /// TCP Only
        /// </summary>
        [System.Xml.Serialization.XmlEnum("TCP")]
        TCP = 0,

        /// <summary>
        /// UDP without TCP fallback
        /// </summary>
        [System.Xml.Serialization.XmlEnum("UDP")]
        UDP = 1,

        /// <summary>
        /// UDP with TCP fallback
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Hybrid")]
        Hybrid = 2,

        /// <summary>
        /// Optimized UDP and Data transfer mode
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Optimized")]
        Optimized = 3
    }

    /// <summary>
    /// XML profile authentication method
    /// </summary>
    public enum XMLVPNProfileAuthenticationMethod : int
    {
        /// <summary>
        /// Username and Password (Password only mode)
        /// </summary>
        [System.Xml.Serialization.XmlEnum("UserPassword")]
        UserPassword = 0,

        /// <summary>
        /// x509 certificate authentication (no user interaction, Pin mode optional)
        /// </summary>
        [System.Xml.Serialization.XmlEnum("X509")]
        X509 = 1,

        /// <summary>
        /// Obsavio product license authentication (no user interaction)
        /// </summary>
        [System.Xml.Serialization.XmlEnum("ObsavioLicense")]
        ObsavioLicense = 3,

        /// <summary>
        /// SAML Authentication (via embedded browser control)
        /// </summary>
        [System.Xml.Serialization.XmlEnum("SAML")]
        SAML = 4,

        /// <summary>
        /// X509 and credentials authentication (User/password + PIN)
        /// </summary>
        [System.Xml.Serialization.XmlEnum("UserPasswordX509")]
        UserPasswordX509 = 2
    }

    /// <summary>
    /// OTP Authentication mode
    /// </summary>
    public enum XMLVPNProfileOTPMode : int
    {
        /// <summary>
        /// OTP is not required for authentication
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Off")]
        Off = 0,

        /// <summary>
        /// An OTP is required for authentication/renegotiation.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Dynamic")]
        Dynamic = 1,

        /// <summary>
        /// A pre-shared key from the Obsavio Server Admin is required for authentication
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Static")]
        Static = 2
    }

    /// <summary>
    /// Key agreement algorithm
    /// </summary>
    public enum XMLVPNProfileKeyAgreementProtocol : int
    {
        /// <summary>
        /// P-256
        /// </summary>
        [System.Xml.Serialization.XmlEnum("P-256")]
        P256 = 0,

        /// <summary>
        /// P-384
        /// </summary>
        [System.Xml.Serialization.XmlEnum("P-384")]
        P384 = 1,

        /// <summary>
        /// P-521
        /// </summary>
        [System.Xml.Serialization.XmlEnum("P-521")]
        P521 = 2,

        /// <summary>
        /// X25519
        /// </summary>
        [System.Xml.Serialization.XmlEnum("X25519")]
        X25519 = 3,

        /// <summary>
        /// X448
        /// </summary>
        [System.Xml.Serialization.XmlEnum("X448")]
        X448 = 4
    }

    /// <summary>
    /// Encryption algorithm for XML profiles
    /// </summary>
    public enum XMLVPNProfileEncryptionAlgorithm : int
    {
        /// <summary>
        /// AES in CBC (Cipher Block Chaining) mode 128-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-128-CBC")]
        AES128CBC = 0,

        /// <summary>
        /// AES-CBC 256-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-256-CBC")]
        AES256CBC = 1,

        /// <summary>
        /// AES in CTR (Counter) mode 128-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-128-CTR")]
        AES128CTR = 2,

        /// <summary>
        /// AES-CTR 256-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-256-CTR")]
        AES256CTR = 3,

        /// <summary>
        /// AES in GCM mode (Galois Counter Mode) 128-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-128-GCM")]
        AES128GCM = 4,

        /// <summary>
        /// AES-GCM 256-bit keys
        /// </summary>
        [System.Xml.Serialization.XmlEnum("AES-256-GCM")]
        AES256GCM = 5,

        /// <summary>
        /// Triple DES
        /// </summary>
        [System.Xml.Serialization.XmlEnum("3DES")]
        TripleDES = 6,

        /// <summary>
        /// Blowfish
        /// </summary>
        [System.Xml.Serialization.XmlEnum("Blowfish")]
        Blowfish = 7,

        /// <summary>
        /// CAST
        /// </summary>
        [System.Xml.Serialization.XmlEnum("CAST")]
        CAST = 8,

        /// <summary>
        /// DES
        /// </summary>
        [System.Xml.Serialization.XmlEnum("DES")]
        DES = 9,

        /// <summary>
        /// NONE
        /// </summary>
        [System.Xml.Serialization.XmlEnum("None")]
        None = 10
    }

    /// <summary>
    /// Certificate lookup type
    /// </summary>
    public enum VPNCertLookupType : int
    {
        /// <summary>
        /// Certificate subject
        /// </summary>
        BySubject = 0,

        /// <summary>
        /// Certificate issuer
        /// </summary>
        ByIssuer = 1,

        /// <summary>
        /// Serial number
        /// </summary>
        BySerialNumber = 2,

        /// <summary>
        /// Thumbprint
        /// </summary>
        ByThumbprint = 3,

        /// <summary>
        /// OID
        /// </summary>
        ByTemplateOID = 4
    }

    /// <summary>
    /// Certificate matching policy
    /// </summary>
    public enum VPNCertMatchPolicy : int
    {
        /// <summary>
        /// All
        /// </summary>
        All = 0,

        /// <summary>
        /// One
        /// </summary>
        One = 1
    }

    /// <summary>
    /// Cert search order
    /// </summary>
    public enum VPNCertSearchOrder : int
    {
        /// <summary>
        /// Subject
        /// </summary>
        BySubject = 0,

        /// <summary>
        /// Issuer
        /// </summary>
        ByIssuer = 1
    }

    /// <summary>
    /// Credential manager mode
    /// </summary>
    public enum VPNCredentialManager : int
    {
        /// <summary>
        /// Always prompt, password not saved
        /// </summary>
        No = 0,

        /// <summary>
        /// Session save for current user session
        /// </summary>
        Session = 1,

        /// <summary>
        /// Local save if not in a roaming profile
        /// </summary>
        Local = 2
    }

    /// <summary>
    /// Use a proxy?
    /// </summary>
    public enum VPNProxyType : int
    {
        /// <summary>
        /// NONE
        /// </summary>
        NoProxy = 0,

        /// <summary>
        /// HTTP
        /// </summary>
        HTTP = 1,

        /// <summary>
        /// Socks 4 proxy
        /// </summary>
        Socks4 = 2,

        /// <summary>
        /// Socks 5 proxy
        /// </summary>
        Socks5 = 3
    }

    /// <summary>
    /// Profile sort types
    /// </summary>
    public enum VPNProfileSortType : int
    {
        /// <summary>
        /// Description
        /// </summary>
        Description = 1,

        /// <summary>
        /// Server Address
        /// </summary>
        ServerAddress = 2,

        /// <summary>
        /// Authentication method
        /// </summary>
        AuthenticationMethod = 3,

        /// <summary>
        /// Tunnel type
        /// </summary>
        TunnelParameters = 4,

        /// <summary>
        /// Profile ID
        /// </summary>
        ProfileID = 5,

        /// <summary>
        /// Profile availability
        /// </summary>
        ProfileAvailability = 6
    }

    /// <summary>
    /// Profile sort order
    /// </summary>
    public enum VPNProfileSortOrder : int
    {
        /// <summary>
        /// Ascending
        /// </summary>
        Ascending = 1,

        /// <summary>
        /// Descending
        /// </summary>
        Descending = 2
    }

    /// <summary>
    /// Profile context. Machine or per user.
    /// </summary>
    public enum VPNProfileContext : int
    {
        /// <summary>
        /// In ProgramData for all users
        /// </summary>
        Machine = 0,

        /// <summary>
        /// In profile for current user
        /// </summary>
        User = 1
    }
}
