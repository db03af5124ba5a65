using System;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Xunit;

namespace Common.Tests
{
    public class CertificateToolsTests : IClassFixture<CertificateFiles>
    {
        private readonly CertificateFiles files;

        public CertificateToolsTests(CertificateFiles files) => this.files = files;

        [Fact]
        public void LoadsPemDerAndPfx_AndExportsPem()
        {
            X509Certificate2 der = CertificateTools.GetX509CertificateFromFile(files["cert.der"]);
            X509Certificate2 pem = CertificateTools.GetX509CertificateFromPEMString(File.ReadAllText(files["cert.pem"]));
            X509Certificate2 pfx = CertificateTools.GetPKCS12SuiteFromFile(files["cert.pfx"], "secret".FromUnsecureString());
            Assert.Equal(der.Thumbprint, pem.Thumbprint);
            Assert.Equal(der.Thumbprint, pfx.Thumbprint);
            Assert.True(pfx.HasPrivateKey);
            Assert.True(CertificateTools.IsFilePasswordProtected(files["cert.pfx"]));
            Assert.Equal(der.Thumbprint, CertificateTools.GetX509CertificateFromPEMString(CertificateTools.ExportCertificateToPEM(der)).Thumbprint);
        }

        [Fact]
        public void RefusesWrongPasswordAndBadData()
        {
            Assert.Throws<SecurityException>(() => CertificateTools.GetPKCS12SuiteFromFile(files["cert.pfx"], "wrong".FromUnsecureString()));
            Assert.Throws<IOException>(() => CertificateTools.GetPKCS12SuiteFromFile(files["missing.pfx"], "secret".FromUnsecureString()));
            Assert.Null(CertificateTools.GetX509CertificateFromPEMString("-----BEGIN CERTIFICATE-----\nbm90IGEgY2VydA==\n-----END CERTIFICATE-----"));
            Assert.False(CertificateTools.IsCertDataValid(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void FindsImportedRootByThumbprint()
        {
            X509Certificate2 cert = CertificateTools.GetX509CertificateFromFile(files["cert.der"]);
            CertificateTools.ImportRootCertificate(cert, StoreLocation.CurrentUser);
            try
            {
                X509Certificate2 found = CertificateTools.GetPKCS12SuiteFromStore(cert.Thumbprint.ToLower(), StoreName.Root, StoreLocation.CurrentUser);
                Assert.Equal(cert.Thumbprint, found.Thumbprint);
            }
            finally
            {
                var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(cert);
                store.Close();
            }
        }

        [Theory]
        [InlineData("cert.der", true)]
        [InlineData("p256.der", true)]
        [InlineData("k1.der", false)]
        public void AlgorithmSuite_RsaAndNistCurvesOnly(string file, bool supported)
        {
            Assert.Equal(supported, CertificateTools.IsAlgorithmSuiteSupported(CertificateTools.GetX509CertificateFromFile(files[file])));
        }
    }
}
