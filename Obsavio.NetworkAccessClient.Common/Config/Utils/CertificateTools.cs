/*
 * Helpers for X.509 certificates: reading them from files, PEM text or a certificate store, adding
 * one to a Root store, and checking a few of their properties. Most readers turn failures into
 * null or false, while the store and PKCS#12 helpers rethrow them as SecurityException or
 * IOException. A small DER reader, ReadDerElement, and an OID decoder, DecodeDerOid, underlie both
 * the template lookup in GetCertificateTemplateOID and the curve check in
 * IsAlgorithmSuiteSupported. ExportCertificateToPEM and GetX509CertificateFromPEMString are
 * inverse steps, and IsCertDataValid chains them to check that certificate bytes survive a PEM
 * round trip.
 */
using System.IO;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System;
using static System.Net.Mime.MediaTypeNames;

namespace Obsavio.NetworkAccessClient.Common.Config.Utils
{
    public class CertificateTools
    {
        /// <summary>
        /// DER tag byte of an OBJECT IDENTIFIER, universal tag 6.
        /// </summary>
        private const byte DER_TAG_OID = 0x06;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportRootCertificate(X509Certificate2 cert, StoreLocation loc)
        {
            // The location decides whether the certificate is trusted for the machine or for the
            // current user; the store is closed even when Add fails.
            X509Store x509Store = new X509Store(StoreName.Root, loc); // StoreLocation.CurrentUser
            try
            {
                x509Store.Open(OpenFlags.ReadWrite);
                x509Store.Add(cert);
            }
            catch (CryptographicException)
            {
                // Only cryptographic failures are turned into SecurityException, and the original
                // exception is not passed on.
                throw new SecurityException("Root certificate could not be imported");
            }
            finally
            {
                x509Store.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCertSelfSigned(X509Certificate2 cert)
        {
            // Compares the issuer and subject names as strings; no signature is verified.
            return cert.Issuer.Equals(cert.Subject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCertDataValid(byte[] certData)
        {
            try
            {
                // Parses the bytes, exports them to PEM and parses that again; a null from either
                // PEM step gives false, and a CryptographicException from the first parse also
                // gives false.
                return GetX509CertificateFromPEMString(ExportCertificateToPEM(new X509Certificate2(certData))) != null;
            }
            catch (CryptographicException)
            {
            }
            return false;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 GetPKCS12SuiteFromFile(string path, SecureString pw)
        {
            try
            {
                // A wrong password or unreadable data raises CryptographicException, which becomes
                // SecurityException; a bad path or file access error becomes IOException.
                return new X509Certificate2(path, pw);
            }
            catch (CryptographicException)
            {
                throw new SecurityException("Certificate could not be read");
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException)
            {
                throw new IOException("Certificate could not be found");
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 GetX509CertificateFromPEMString(string pemstr)
        {
            if (pemstr == null)
                return null;

            try
            {
                // Only the exact header and footer lines are removed; the line breaks left between
                // them are skipped by FromBase64String, which ignores white space.
                string base64 = pemstr.Replace("-----BEGIN CERTIFICATE-----", string.Empty).Replace("-----END CERTIFICATE-----", string.Empty).Trim();
                // Invalid Base64 throws FormatException and bad certificate data
                // CryptographicException; both, like ArgumentException, end in null.
                return new X509Certificate2(Convert.FromBase64String(base64));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is CryptographicException)
            {
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 GetX509CertificateFromFile(string path)
        {
            try
            {
                // The whole file is read and parsed as certificate bytes; a missing, unreadable or
                // unparsable file gives null.
                return new X509Certificate2(File.ReadAllBytes(path));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException || ex is CryptographicException)
            {
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFilePasswordProtected(string path) {
            try
            {
                // Success without a password means none is needed. Any CryptographicException,
                // whatever its cause, is read as password protected.
                new X509Certificate2(path);
                return false;
            }
            catch (CryptographicException)
            {
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is IOException)
            {
                throw new IOException("Certificate could not be found");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static X509Certificate2 GetPKCS12SuiteFromStore(string sThumbprint, StoreName storeName, StoreLocation storeLocation)
        {
            // Only this store and location are searched; null comes back when nothing matches, and
            // a failure to open the store reaches the caller.
            X509Store x509Store = new X509Store(storeName, storeLocation);
            try
            {
                x509Store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 cert in x509Store.Certificates)
                {
                    // Case-insensitive match of the whole thumbprint, so a partial or empty
                    // thumbprint matches no certificate.
                    if (cert.Thumbprint.Equals(sThumbprint, StringComparison.OrdinalIgnoreCase))
                    {
                        return cert;
                    }
                }
            }
            finally
            {
                x509Store.Close();
            }
            return null;
        }

        /*
         * Returns the name used by the legacy NAC cert generator.
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLegacyIssuerName(X509Certificate2 cert)
        {
            // TrimStart and TrimEnd remove any run of the listed characters from each end, not the
            // literal prefix and suffix; afterwards the listed substrings and every lowercase x
            // are removed.
            return cert.SubjectName.Name.TrimStart("CN=".ToCharArray()).TrimEnd(",O=Obsavio".ToCharArray()).Replace("|", "").Replace(" Inc", "").Replace("x", "").Trim();
        }

        #region X.509 Certificate Templates
        /*
         * Historically, EDC certs don't have different templates for different firewalls. Any community
         * cert will have the OID specified in the template extension as 1.3.6.1.4.1.8058.5.999.1
         */

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCertificateTemplateOID(X509Certificate2 cert)
        {
            var OID = string.Empty;
            for (int i = 0; i < cert.Extensions.Count; i++)
            {
                var extension = cert.Extensions[i];
                // Extensions are matched by OID value in the certificate's order; the first match
                // ends the search, and with neither OID present the result stays empty.
                if (extension.Oid.Value == "1.3.6.1.4.1.8058.5.0.12")
                {
                    // The template data is taken from the extension that follows the marker; when
                    // the marker is last, the scan goes on.
                    if (i + 1 < cert.Extensions.Count)
                    {
                        OID += GetDecodedTemplateOID(cert.Extensions[i + 1].RawData);
                        return OID;
                    }
                }
                else if (extension.Oid.Value == "1.3.6.1.4.1.8058.5.999.1")
                {
                    // This extension carries the template data itself.
                    OID += GetDecodedTemplateOID(extension.RawData);
                    return OID;
                }
            }
            return OID;
        }

        private static string GetDecodedTemplateOID(byte[] encodedOID)
        {
            // Walks the top-level DER elements: the first gives the leading OID, the second is
            // opened and its children are joined with dots after " - ", and each later element
            // adds "??". A non-OID element or child adds "?". E.g. an OID 2.5.4 followed by a
            // sequence holding OID 1.2 and an INTEGER gives "2.5.4 - 1.2.?". A malformed element
            // stops the walk and keeps the text built so far.
            int position = 0;
            int i = 0;
            string oidCode = string.Empty;
            byte tag;
            byte[] content;
            while (ReadDerElement(encodedOID, ref position, out tag, out content))
            {
                if (i > 0)
                {
                    if (i == 1)
                    {
                        oidCode += " - ";
                        int innerPosition = 0;
                        bool first = true;
                        byte innerTag;
                        byte[] innerContent;
                        while (ReadDerElement(content, ref innerPosition, out innerTag, out innerContent))
                        {
                            if (!first)
                            {
                                oidCode += ".";
                            }
                            first = false;
                            if (innerTag == DER_TAG_OID)
                            {
                                oidCode += DecodeDerOid(innerContent);
                            }
                            else
                            {
                                oidCode += "?";
                            }
                        }
                    }
                    else
                    {
                        oidCode += "??";
                    }
                }
                else
                {
                    oidCode += tag == DER_TAG_OID ? DecodeDerOid(content) : "?";
                }
                i++;
            }
            return oidCode;
        }

        private static bool ReadDerElement(byte[] data, ref int position, out byte tag, out byte[] content)
        {
            tag = 0;
            content = null;
            // At least a tag byte and a length byte must remain; on false the outputs stay tag 0
            // and content null.
            if (data == null || position + 2 > data.Length)
                return false;

            tag = data[position++];
            int length = data[position++];
            // Long form: the low seven bits count the big-endian length bytes that follow, so 0x82
            // 0x01 0x2C gives 300. Zero length bytes (indefinite form) and more than three are
            // refused, which caps a length at 16777215.
            if ((length & 0x80) != 0)
            {
                int lengthBytes = length & 0x7F;
                if (lengthBytes == 0 || lengthBytes > 3 || position + lengthBytes > data.Length)
                    return false;
                length = 0;
                for (int n = 0; n < lengthBytes; n++)
                    length = (length << 8) | data[position++];
            }
            // Content running past the end of the buffer is refused.
            if (position + length > data.Length)
                return false;

            content = new byte[length];
            Array.Copy(data, position, content, 0, length);
            // position now points at the next sibling element.
            position += length;
            return true;
        }

        private static string DecodeDerOid(byte[] content)
        {
            StringBuilder builder = new StringBuilder();
            ulong value = 0;
            bool first = true;
            foreach (byte octet in content)
            {
                // Each octet adds seven bits, and a clear top bit ends the subidentifier: 0x86
                // 0x48 gives 6*128+72 = 840. Bits shifted past 64 are lost.
                value = (value << 7) | (ulong)(octet & 0x7F);
                if ((octet & 0x80) == 0)
                {
                    if (first)
                    {
                        // The first subidentifier packs two arcs as 40*X+Y with X at most 2: 42
                        // gives 1.2, and 85 gives 2.5.
                        ulong firstArc = value < 40 ? 0UL : (value < 80 ? 1UL : 2UL);
                        builder.Append(firstArc).Append('.').Append(value - firstArc * 40);
                        first = false;
                    }
                    else
                    {
                        builder.Append('.').Append(value);
                    }
                    // Trailing octets whose top bit is still set never reach here and are dropped.
                    value = 0;
                }
            }
            return builder.ToString();
        }
        #endregion
        /// <summary>
        /// This function converts a loaded X509Certificate2 object into a PEM format string that's compatible with PEM-based authentication in HttpClientHandler.
        /// Note that the private key is *not* included in this string - see https://stackoverflow.com/a/16889719/6956725 for details
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExportCertificateToPEM(X509Certificate2 cert)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("-----BEGIN CERTIFICATE-----");
                // Export with X509ContentType.Cert writes only the DER certificate;
                // InsertLineBreaks wraps the Base64 every 76 characters.
                builder.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
                builder.AppendLine("-----END CERTIFICATE-----");

                return builder.ToString();
            }
            catch (Exception)
            {
            }
            // Any failure, including a null certificate, yields null.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsAlgorithmSuiteSupported(X509Certificate2 cert)
        {
            // RSA keys, and EC keys on the curves the VPN's key agreement offers (P-256, P-384,
            // P-521), whose OID is the key's parameters.
            switch (cert.PublicKey.Oid.Value)
            {
                case "1.2.840.113549.1.1.1":
                    return true;
                case "1.2.840.10045.2.1":
                    int position = 0;
                    byte tag;
                    byte[] content;
                    // The EC parameters must be a single OID naming the curve; explicit curve
                    // parameters, or bytes that don't start with an OID, give false.
                    if (!ReadDerElement(cert.PublicKey.EncodedParameters.RawData, ref position, out tag, out content) || tag != DER_TAG_OID)
                        return false;
                    string curve = DecodeDerOid(content);
                    return curve == "1.2.840.10045.3.1.7" || curve == "1.3.132.0.34" || curve == "1.3.132.0.35";
                default:
                    return false;
            }
        }
    }
}
