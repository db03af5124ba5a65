using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Certificates made by openssl in a temporary folder.
    /// </summary>
    public class CertificateFiles : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));

        public CertificateFiles()
        {
            Directory.CreateDirectory(Dir);
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj \"/CN=Test CA/O=Test\"");
            OpenSsl("x509 -in cert.pem -outform DER -out cert.der");
            OpenSsl("pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:secret -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            OpenSsl("req -x509 -newkey ec -pkeyopt ec_paramgen_curve:P-256 -nodes -keyout ec.key -out p256.der -outform DER -days 2 -subj /CN=EC");
            OpenSsl("req -x509 -newkey ec -pkeyopt ec_paramgen_curve:secp256k1 -nodes -keyout k1.key -out k1.der -outform DER -days 2 -subj /CN=K1");
        }

        public string this[string name] => Path.Combine(Dir, name);

        protected void OpenSsl(string args)
        {
            var start = new ProcessStartInfo("openssl", args) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(start))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        public void Dispose() => Directory.Delete(Dir, true);
    }
}
