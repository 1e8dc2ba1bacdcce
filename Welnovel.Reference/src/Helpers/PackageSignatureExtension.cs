using System;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Welnovel.Reference.Helpers
{
  public static class PackageSignatureExtension
  {
    /// <summary>
    /// Writes (cached) changes to the package and signs it.
    /// </summary>
    /// <param name="package">the package</param>
    /// <param name="certificate">A certificate to sign with</param>
    /// <param name="countersign">If true (and the package is already signed) 
    /// a countersignature will be written, otherwise all previous signatures are deleted
    /// </param>
    public static PackageDigitalSignature Sign(this Package package, X509Certificate certificate, bool countersign = false)
    {
      package.Flush(); // Makes sure all outstanding data are written to the package

      // The certificate is embedded in the signature part, so verification without a certificate
      // argument can read the signer from the package.
      var sigManager = new PackageDigitalSignatureManager(package) { CertificateOption = CertificateEmbeddingOption.InSignaturePart };

      if (sigManager.IsSigned)
      {
        // Countersign is honoured only when a signature exists; on an unsigned package it is
        // ignored and a fresh signature is made.
        if (countersign)
        {
          return sigManager.Countersign(certificate);
        }
        sigManager.RemoveAllSignatures();
      }
      
      // The signature covers every part present now plus the signature origin; parts added later
      // are not in this list.
      var partsToSign = package.GetParts().Select(part => part.Uri).ToList();
      partsToSign.Add(sigManager.SignatureOrigin);
      return sigManager.Sign(partsToSign, certificate);
    }

    /// <summary>
    /// Writes (cached) changes to the package and signs it.
    /// </summary>
    /// <param name="package">the package</param>
    /// <param name="x509Subject">The subject of the certificate used to sign the package</param>
    /// <param name="countersign">If true (and the package is already signed) 
    /// a countersignature will be written, otherwise all previous signatures are deleted
    /// </param>
    public static void Sign(this Package package, string x509Subject, bool countersign = false)
    {
      // The parameterless store is the current user's personal store.
      var store = new X509Store();
      store.Open(OpenFlags.ReadOnly);
      try
      {
        var certs = store.Certificates.Find(X509FindType.FindBySubjectName, x509Subject, false);
        // FindBySubjectName matches substrings, so a short subject can hit several certificates.
        // Expired certificates count too, since validOnly is false.
        if (certs.Count != 1)
        {
          throw new InvalidOperationException(
            "Expected exactly one certificate with subject '" + x509Subject + "', found " + certs.Count + ".");
        }
        package.Sign(certs[0], countersign);
      }
      finally
      {
        store.Close();
      }
    }

    /// <summary>
    /// Returns false for an unsigned package. With a certificate given, each signature must verify
    /// against it and no chain is checked. Without one, every signature must verify and each
    /// signer's chain must report no errors.
    /// </summary>
    public static bool VerifySignatures(this Package package, X509Certificate certificate = null)
    {
      var sigManager = new PackageDigitalSignatureManager(package);
    
      if (!sigManager.IsSigned)
      {
        return false;
      }

      if (certificate != null)
      {
        return sigManager.Signatures.All(signature => signature.Verify(certificate) == VerifyResult.Success);
      }

      if (sigManager.VerifySignatures(true) != VerifyResult.Success)
      {
        return false;
      }

      return sigManager.Signatures.All(signature => PackageDigitalSignatureManager.VerifyCertificate(signature.Signer) == X509ChainStatusFlags.NoError);
    }
  }
}
