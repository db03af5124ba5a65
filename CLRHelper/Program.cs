/*
 * Acts as a command-line helper that picks an action from its first argument. It can set or reset
 * an interface's DNS servers through the PowerShell cmdlet Set-DnsClientServerAddress, print a
 * certificate thumbprint for a machine VPN profile, or repair the VPN adapter. The caller gets
 * results only through standard output and the exit code.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace CLRHelper
{
    class Program
    {
        static bool HasMinArgs1(string[] args)
        {
            if (args.Length < 1 || string.IsNullOrEmpty(args[0]))
                return false;
            return true;
        }

        static bool HasMinArgs2(string[] args)
        {
            if (args.Length < 2 || string.IsNullOrEmpty(args[0]) || string.IsNullOrEmpty(args[1]))
                return false;
            return true;
        }

        /// <summary>
        /// Every path returns 0 except "repairadapter", so for the DNS and certificate commands the
        /// exit code does not show success.
        /// </summary>
        static int Main(string[] args)
        {
             if (!HasMinArgs1(args))
                return 0;
            
            // The client will either set or delete DNS settings for us. We do this because we can't get
            // elevated permission using the client's VpnManager interface.
            switch (args[0])
            {
                case "setdns":
                case "deletedns":
                    if (!HasMinArgs2(args))
                        return 0;

                    OperatingSystem os = Environment.OSVersion;
                    // Only the Windows NT platform gets past this check. By the version test
                    // below, 6.1 exits early, while 6.2 and 10.0 continue.
                    if (os.Platform != PlatformID.Win32NT)
                        return 0;

                    // Looks like Set-DnsClientServerAddress is only supported under Windows 8 or later.
                    if (os.Version.Major < 6 || (os.Version.Major == 6 && os.Version.Minor < 2))
                        return 0;

                    int index;
                    // A non-numeric interface index breaks out of the switch and still exits with
                    // 0.
                    if (int.TryParse(args[1], out index))
                    {
                        // Whether servers are set or reset depends only on whether a third
                        // argument is present. The "setdns" and "deletedns" commands are handled
                        // identically.
                        if (args.Length > 2)
                        {
                            string[] dnsParamsList = args[2].Split(',');

                            try
                            {
                                // Any exception from building or invoking the command is
                                // swallowed, and the helper still exits with 0.
                                PowerShell.Create().AddCommand("Set-DnsClientServerAddress")
                                         .AddParameter("InterfaceIndex", index)
                                         .AddParameter("ServerAddresses", dnsParamsList)
                                         .Invoke();
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                        else
                        {
                            try
                            {
                                // The switch parameter ResetServerAddresses returns the interface
                                // to its default DNS servers.
                                PowerShell.Create().AddCommand("Set-DnsClientServerAddress")
                                         .AddParameter("InterfaceIndex", index)
                                         .AddParameter("ResetServerAddresses")
                                         .Invoke();
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                        return 0;
                    }
                    break;

                case "certlookup":
                    if (!HasMinArgs2(args))
                        return 0;

                    int id;
                    if (int.TryParse(args[1], out id))
                    {
                        // The profile is looked up in the machine context by the numeric id.
                        VPNProfile profile = new VPNProfiles().GetProfileById(VPNProfileContext.Machine, id);
                        // Only X509 profiles with no certificate file path go on to the
                        // certificate-store lookup.
                        if (profile != null && profile.AuthType == VPNAuthType.X509 &&
                            string.IsNullOrEmpty(profile.CertificateFilePath))
                        {
                            int count;
                            X509Certificate2 clientCert = VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count);
                            // If multiple selection is enabled (nonzero), a thumbprint is printed
                            // only when exactly one matching certificate was counted. With count
                            // 2, nothing is written.
                            if (clientCert != null && !string.IsNullOrEmpty(clientCert.Thumbprint) && 
                                (profile.CertMultipleSelection == 0 || count == 1))
                            {
                                // Write the thumbprint to the console so the client can read it.
                                Console.WriteLine(clientCert.Thumbprint);
                                return 0;
                            }
                        }
                    }
                    // Empty thumbprint means failure.
                    break;

                case "repairadapter":
                    // The repair helper's return value becomes the process exit code.
                    return WindowsInstallerHelper.RepairVPNAdapter();
            }

            return 0;
        }
    }
}
