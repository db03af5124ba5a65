// Stand-in for the client's system service (see SystemService.cs): the password change of a
// profile's user, the details of the connection and the message of the day, from the state that
// the stand-in keeps (its users' passwords, the connected profile, the message).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace VPNService
{
    public partial class SystemService
    {
        private readonly Dictionary<string, string> m_passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private DateTime m_connectedAt;
        private int m_leases;
        private string m_motd;

        /// <summary>
        /// Gives the VPN server's user a password (the console's "user" line).
        /// </summary>
        public void SetPassword(string user, string password)
        {
            lock (m_passwords)
                m_passwords[user] = password;
        }

        /// <summary>
        /// Changes the password of the profile's user when the old one is that user's.
        /// </summary>
        private bool ChangePassword(VPNProfileContext context, int id, string oldPassword, string newPassword)
        {
            VPNProfile profile = new VPNProfiles().GetProfileById(context, id);
            lock (m_passwords)
            {
                string current;
                if (profile == null || string.IsNullOrEmpty(profile.Username) || !m_passwords.TryGetValue(profile.Username, out current)
                    || current != oldPassword || string.IsNullOrEmpty(newPassword))
                {
                    Console.WriteLine($"Password change for {context} profile {id} refused");
                    return false;
                }
                m_passwords[profile.Username] = newPassword;
            }
            Console.WriteLine($"Password of {profile.Username} changed");
            return true;
        }

        /// <summary>
        /// The connected profile's connection as VPNConnectionStatusMessage JSON; empty when none is
        /// connected.
        /// </summary>
        private string GetConnectionDetails()
        {
            SHMVPNData connected;
            DateTime since;
            int lease;
            lock (m_stateLock)
            {
                if (ConnectState != EVPNConnectState.ConnectstateConnected)
                    return "";
                connected = m_data;
                since = m_connectedAt;
                lease = m_leases;
            }
            VPNProfile profile = new VPNProfiles().GetProfileById((VPNProfileContext)connected.ProfileContext, connected.ProfileId);
            if (profile == null)
                return "";

            string[] server = (profile.ServerAddress ?? "").Split(':');
            uint port;
            VPNConnectionStatusMessage details = new VPNConnectionStatusMessage
            {
                ProfileName = profile.Name,
                VpnServerIp = server[0],
                VpnServerPort = server.Length > 1 && uint.TryParse(server[1], out port) ? port : 0,
                AuthType = profile.AuthType.ToString(),
                CertThumbprint = profile.CertificateThumbprint,
                UserName = profile.Username,
                ClientIp = new List<string> { $"172.31.0.{10 + lease % 240}" },
                ClientGateway = new List<string> { "172.31.0.1" },
                Dns = new List<string> { "172.31.0.1" },
                Routes = new List<string> { "172.31.0.0/24" },
                ConnectionTime = since.ToString("u")
            };
            return JsonConvert.SerializeObject(details);
        }

        /// <summary>
        /// Sets the message of the day and pushes it to the clients now (CmdMotd); each later
        /// connect pushes it again once connected (CmdMotd2). Empty text clears it.
        /// </summary>
        public void SetMessageOfTheDay(string text)
        {
            m_motd = text;
            if (!string.IsNullOrEmpty(text))
                Broadcast(Frame(new VPNIPCMessage { Ident = VPNIdentities.IdSystemService, Command = VPNCommands.CmdMotd, StringVal = text }));
        }

        /// <summary>
        /// Keeps the time a connection came up; pushes the message of the day to it.
        /// </summary>
        private void OnStateSet(EVPNConnectState state)
        {
            if (state != EVPNConnectState.ConnectstateConnected)
                return;
            m_connectedAt = DateTime.Now;
            m_leases++;
            if (!string.IsNullOrEmpty(m_motd))
                Broadcast(Frame(new VPNIPCMessage { Ident = VPNIdentities.IdSystemService, Command = VPNCommands.CmdMotd2, StringVal = m_motd }));
        }
    }
}
