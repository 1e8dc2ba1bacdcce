/*
 * Finds a PFX certificate file beside the running assembly and loads it with a password from the
 * caller. A missing file or a failed load gives null instead of an exception.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Welnovel.Reference.Dialog.Helpers
{
    static class CertificateHelper
    {
        private const string CERTIFICATE_PATH = "Certificates\\Reference.pfx";

        private static string GetCertificateFileName()
        {
            var directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // If the assembly location gives no directory, the bare relative path is used, so the
            // file is looked up against the process's current directory.
            return string.IsNullOrEmpty(directoryName) ? CERTIFICATE_PATH : Path.Combine(directoryName, CERTIFICATE_PATH);
        }

        public static bool IsSignPossible => File.Exists(GetCertificateFileName());

        public static X509Certificate GetCertificate(string password)
        {
            try
            {
                var certificateFileName = GetCertificateFileName();
                if (!File.Exists(certificateFileName))
                    return null;
                // A wrong password or a corrupt file throws here and is caught below, so a null
                // result cannot tell a bad password from a missing file.
                return new X509Certificate(certificateFileName, password);
            }
            catch
            {
                return null;
            }
        }
    }
}
