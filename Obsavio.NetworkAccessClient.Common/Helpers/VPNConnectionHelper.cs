using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.IPC;
using Newtonsoft.Json;

namespace Obsavio.NetworkAccessClient.Common.Helpers
{
    /// <summary>
    /// Connects and disconnects VPN profiles through the system service, over the app's
    /// ServiceConnection.
    /// </summary>
    public class VPNConnectionHelper
    {
        private const int StatusTimeoutMs = 3000;

        private readonly ServiceConnection m_connection;

        public VPNConnectionHelper(ServiceConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>
        /// The context of the profile that Connect was last asked for.
        /// </summary>
        public VPNProfileContext LastConnectedVpnProfileContext { get; private set; }

        /// <summary>
        /// The authentication type of the profile that Connect was last asked for.
        /// </summary>
        public string LastConnectedVpnProfileType { get; private set; }

        /// <summary>
        /// Whether the service says it is connected; false when it does not answer.
        /// </summary>
        public bool IsVPNConnected
        {
            get
            {
                VPNIPCMessage reply = m_connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdStatus }, StatusTimeoutMs);
                return reply != null && reply.Int32Val == (int)EVPNConnectState.ConnectstateConnected;
            }
        }

        /// <summary>
        /// Asks the service to connect the profile, named by its context and ID; the status tells
        /// how it goes.
        /// </summary>
        public void Connect(VPNProfile profile)
        {
            LastConnectedVpnProfileContext = profile.Context;
            LastConnectedVpnProfileType = profile.AuthType.ToString();
            m_connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdVpnConnect, ProfileContext = (int)profile.Context, Int32Val = profile.ID }, 0);
        }

        /// <summary>
        /// Asks the service to end the VPN connection.
        /// </summary>
        public void DisconnectFromVPN()
        {
            m_connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdVpnDisconnect }, 0);
        }

        /// <summary>
        /// Asks the service to change the password of the profile's user at the VPN server; false
        /// when it refuses (a wrong old password) or does not answer.
        /// </summary>
        public bool ChangePassword(VPNProfile profile, SecureString oldPassword, SecureString newPassword)
        {
            VPNIPCMessage reply = m_connection.SendMessage(new VPNIPCMessage
            {
                Command = VPNCommands.CmdVpnChangePwd,
                ProfileContext = (int)profile.Context,
                Int32Val = profile.ID,
                StringVal = oldPassword.ToUnsecureString(),
                StringVal2 = newPassword.ToUnsecureString()
            }, StatusTimeoutMs);
            return reply != null && reply.Int32Val == 1;
        }

        /// <summary>
        /// The service's details of the connection (JSON of VPNConnectionStatusMessage); null
        /// while none is up or the service does not answer.
        /// </summary>
        public VPNConnectionStatusMessage GetConnectionStatus()
        {
            VPNIPCMessage reply = m_connection.SendMessage(new VPNIPCMessage { Command = VPNCommands.CmdVpnStatconnection }, StatusTimeoutMs);
            if (reply == null || string.IsNullOrEmpty(reply.StringVal))
                return null;
            return JsonConvert.DeserializeObject<VPNConnectionStatusMessage>(reply.StringVal);
        }

        /// <summary>
        /// The newest (latest NotBefore) certificate of the profile's store that is valid now and
        /// matches its lookup, or null; count is how many did.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 GetNewestStoreCertificateForProfile(VPNProfile profile, out int count)
        {
            string[] values = (profile.CertLookupValue ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
            DateTime now = DateTime.Now;

            X509Store store = new X509Store(profile.CertStoreName, profile.CertStoreLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var matches = store.Certificates.Cast<X509Certificate2>()
                    .Where(cert => cert.NotBefore <= now && now <= cert.NotAfter)
                    .Where(cert => profile.CertMatchPolicy == VPNCertMatchPolicy.One
                        ? values.Any(v => IsMatch(cert, profile.CertLookupType, v))
                        : values.All(v => IsMatch(cert, profile.CertLookupType, v)))
                    .OrderByDescending(cert => cert.NotBefore).ToList();
                count = matches.Count;
                return matches.FirstOrDefault();
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Serial number and thumbprint must be equal (case and spaces aside); subject, issuer
        /// and template OID must contain the value, case aside.
        /// </summary>
        private static bool IsMatch(X509Certificate2 cert, VPNCertLookupType type, string value)
        {
            switch (type)
            {
                case VPNCertLookupType.BySerialNumber:
                case VPNCertLookupType.ByThumbprint:
                    string field = type == VPNCertLookupType.BySerialNumber ? cert.SerialNumber : cert.Thumbprint;
                    return string.Equals(field, value.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
                case VPNCertLookupType.ByIssuer:
                    return cert.Issuer.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case VPNCertLookupType.ByTemplateOID:
                    return CertificateTools.GetCertificateTemplateOID(cert).IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                default:
                    return cert.Subject.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}
