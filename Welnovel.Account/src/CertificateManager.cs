using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Welnovel.Account
{
    /// <summary>
    /// The per-user certificate of an account, kept in Account.Certificate as PKCS#12 bytes: made by the
    /// account manager, opened to sign reports.
    /// </summary>
    public static class CertificateManager
    {
        /// <summary>
        /// Returns null when the password does not open the certificate, so callers can ask for it.
        /// </summary>
        public static X509Certificate2 DeserializeCertificate(byte[] data, SecureString password)
        {
            try
            {
                return new X509Certificate2(data, password, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public static byte[] SerializeCertificate(X509Certificate2 certificate, SecureString password)
        {
            return certificate.Export(X509ContentType.Pfx, password);
        }

        public static X500DistinguishedName CreateX500(string commonName, string organizationalUnit, string organization, string country)
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(commonName)) parts.Add("CN=" + commonName);
            if (!string.IsNullOrEmpty(organizationalUnit)) parts.Add("OU=" + organizationalUnit);
            if (!string.IsNullOrEmpty(organization)) parts.Add("O=" + organization);
            if (!string.IsNullOrEmpty(country)) parts.Add("C=" + country);
            return new X500DistinguishedName(string.Join(", ", parts));
        }

        public static X509Certificate2 CreateSelfSignedCertificate(X500DistinguishedName subject, DateTime notBefore, DateTime notAfter)
        {
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation, false));
                using (var certificate = request.CreateSelfSigned(notBefore, notAfter))
                    return new X509Certificate2(certificate.Export(X509ContentType.Pfx), (string)null, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            }
        }

        /// <summary>
        /// Trusts the certificate for this user, so documents signed with it verify.
        /// </summary>
        public static void AddToTrustedCertificatesStore(X509Certificate2 certificate)
        {
            using (var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(new X509Certificate2(certificate.RawData));
            }
        }
    }
}
