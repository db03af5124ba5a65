using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Certificates of a chosen subject and validity, made by openssl's ca command.
    /// </summary>
    public class StoreCertificates : CertificateFiles
    {
        private int made;

        public StoreCertificates()
        {
            File.WriteAllText(this["ca.cnf"], "[ca]\ndefault_ca = d\n[d]\ndatabase = index.txt\nnew_certs_dir = .\nserial = serial\n"
                + "default_md = sha256\npolicy = p\nunique_subject = no\npreserve = yes\n[p]\ncommonName = supplied\norganizationName = optional\n");
            File.WriteAllText(this["index.txt"], "");
            File.WriteAllText(this["serial"], "01\n");
            OpenSsl("req -new -key key.pem -out request.csr -subj /CN=request");
        }

        public X509Certificate2 Make(string subject, DateTime from, DateTime to)
        {
            string name = "store" + (++made) + ".pem";
            OpenSsl($"ca -batch -config ca.cnf -selfsign -keyfile key.pem -in request.csr -out {name} -notext -subj \"{subject}\" -startdate {Utc(from)} -enddate {Utc(to)}");
            return new X509Certificate2(this[name]);
        }

        private static string Utc(DateTime time) => time.ToUniversalTime().ToString("yyyyMMddHHmmss") + "Z";
    }

    [Collection("Registry")]
    public class VPNProfileTests : RegistryTest, IClassFixture<StoreCertificates>
    {
        private readonly StoreCertificates files;
        private readonly List<X509Certificate2> added = new List<X509Certificate2>();
        private readonly string token = "vpn-" + Guid.NewGuid().ToString("N");

        public VPNProfileTests(StoreCertificates files) => this.files = files;

        /// <summary>
        /// Puts a certificate of the subject, valid between the two day offsets from now, into the
        /// current user's personal store, the profile's default.
        /// </summary>
        private X509Certificate2 AddToStore(string subject, int fromDays, int toDays)
        {
            X509Certificate2 cert = files.Make(subject, DateTime.Now.AddDays(fromDays), DateTime.Now.AddDays(toDays));
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            store.Close();
            added.Add(cert);
            return cert;
        }

        public override void Dispose()
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            foreach (X509Certificate2 cert in added)
                store.Remove(cert);
            store.Close();
            base.Dispose();
        }

        private static VPNProfile StoreProfile(int id, string lookup) =>
            new VPNProfile { ID = id, Context = VPNProfileContext.Machine, AuthType = VPNAuthType.X509, CertLookupValue = lookup };

        /// <summary>
        /// Runs the helper as the client does; the exit code and what it printed.
        /// </summary>
        private static Tuple<int, string> RunHelper(string args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CLRHelper.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return Tuple.Create(p.ExitCode, output.Trim());
            }
        }

        [Fact]
        public void Store_KeepsProfilesPerContext_AndReadsThemBackById()
        {
            var store = new VPNProfiles();
            var contexts = new[] { VPNProfileContext.Machine, VPNProfileContext.User };
            foreach (VPNProfileContext context in contexts)
                for (int id = 1; id <= 2; id++)
                    store.SaveProfile(new VPNProfile { ID = id, Context = context, Name = context + " " + id, IsVisible = false,
                        AuthType = VPNAuthType.X509, CertStoreLocation = StoreLocation.LocalMachine, CertLookupValue = "CN=" + id });

            foreach (VPNProfileContext context in contexts)
            {
                for (int id = 1; id <= 2; id++)
                {
                    VPNProfile profile = store.GetProfileById(context, id);
                    Assert.Equal(context + " " + id, profile.Name);
                    Assert.Equal(id, profile.ID);
                    Assert.Equal(context, profile.Context);
                    Assert.False(profile.IsVisible);
                    Assert.Equal(VPNAuthType.X509, profile.AuthType);
                    Assert.Equal(StoreLocation.LocalMachine, profile.CertStoreLocation);
                    Assert.Equal("CN=" + id, profile.CertLookupValue);
                }
                Assert.Null(store.GetProfileById(context, 3));
            }
        }

        [Fact]
        public void StoreCertificate_NewestValidOneWins()
        {
            AddToStore("/CN=" + token, -400, 400);
            X509Certificate2 newest = AddToStore("/CN=" + token, -100, 400);
            AddToStore("/CN=" + token, -10, -5);
            AddToStore("/CN=" + token, 5, 400);

            int count;
            X509Certificate2 cert = VPNConnectionHelper.GetNewestStoreCertificateForProfile(StoreProfile(1, token), out count);
            Assert.Equal(newest.Thumbprint, cert.Thumbprint);
            Assert.Equal(2, count);
        }

        [Fact]
        public void StoreCertificate_MatchPolicyAndLookupType()
        {
            X509Certificate2 alice = AddToStore($"/CN={token}-alice/O=Sales", -20, 400);
            X509Certificate2 bob = AddToStore($"/CN={token}-bob/O=Support", -10, 400);
            VPNProfile profile = StoreProfile(1, $"{token}-alice; o=sales");
            int count;

            Assert.Equal(alice.Thumbprint, VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count).Thumbprint);
            Assert.Equal(1, count);

            profile.CertLookupValue = $"{token}-alice;Support";
            Assert.Null(VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count));
            Assert.Equal(0, count);

            profile.CertMatchPolicy = VPNCertMatchPolicy.One;
            Assert.Equal(bob.Thumbprint, VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count).Thumbprint);
            Assert.Equal(2, count);

            // A thumbprint must match whole, not in part as a subject does.
            profile.CertLookupType = VPNCertLookupType.ByThumbprint;
            profile.CertLookupValue = alice.Thumbprint.Substring(0, 20);
            Assert.Null(VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count));
            profile.CertLookupValue = alice.Thumbprint.ToLowerInvariant();
            Assert.Equal(alice.Thumbprint, VPNConnectionHelper.GetNewestStoreCertificateForProfile(profile, out count).Thumbprint);
        }

        [Fact]
        public void Helper_CertLookup_PrintsTheThumbprintOnlyForASingleStoreChoice()
        {
            X509Certificate2 newest = AddToStore("/CN=" + token, -100, 400);
            AddToStore("/CN=" + token, -200, 400);
            var store = new VPNProfiles();
            store.SaveProfile(StoreProfile(1, token));
            VPNProfile multiple = StoreProfile(2, token);
            multiple.CertMultipleSelection = 1;
            store.SaveProfile(multiple);
            VPNProfile password = StoreProfile(3, token);
            password.AuthType = VPNAuthType.UserPassword;
            store.SaveProfile(password);
            VPNProfile file = StoreProfile(4, token);
            file.CertificateFilePath = files["cert.pfx"];
            store.SaveProfile(file);

            Assert.Equal(Tuple.Create(0, newest.Thumbprint), RunHelper("certlookup 1"));
            foreach (string id in new[] { "2", "3", "4", "9" })
                Assert.Equal(Tuple.Create(0, ""), RunHelper("certlookup " + id));
        }

        [Fact]
        public void Helper_SetDnsAndDeleteDns_ExitZeroOffWindows()
        {
            foreach (string args in new[] { "setdns 12 10.0.0.1,10.0.0.2", "deletedns 12", "setdns", "deletedns \"\"" })
                Assert.Equal(Tuple.Create(0, ""), RunHelper(args));
        }

        [Fact]
        public void Helper_RepairAdapter_ExitsWithTheHelpersResult()
        {
            // Off Windows, the process exit code keeps only the low byte of the installer's code.
            Assert.Equal(WindowsInstallerHelper.RepairVPNAdapter() & 0xFF, RunHelper("repairadapter").Item1);
        }
    }
}
