/*
 * Extension methods that sign every part of a package with the certificate loaded by
 * CertificateHelper, embedding the certificate in the signature part. A package is accepted only
 * when it is signed and each signature verifies against that same certificate.
 */
using System;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Welnovel.Panel.Updater
{
    internal static class Signature
    {
        private static string Key = "<certificate-password>";

        public static void Sign(this Package package)
        {
            package.Flush();
            var packageDigitalSignatureManager = new PackageDigitalSignatureManager(package)
            {
                CertificateOption = CertificateEmbeddingOption.InSignaturePart
            };

            // The part list is taken after the flush, so it covers every part written so far, and
            // the signature origin is added to it explicitly.
            var uris = package.GetParts().Select(p => p.Uri).ToList();
            uris.Add(packageDigitalSignatureManager.SignatureOrigin);
            packageDigitalSignatureManager.Sign(uris, CertificateHelper.GetCertificate(Key));
        }

        public static bool CheckSignature(this Package package)
        {
            var packageDigitalSignatureManager = new PackageDigitalSignatureManager(package);
            return (packageDigitalSignatureManager.IsSigned) && (packageDigitalSignatureManager.Signatures.All(signature => signature.Verify(CertificateHelper.GetCertificate(Key)) == VerifyResult.Success));
        }
    }
}
