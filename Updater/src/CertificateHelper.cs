/*
 * Loads the X.509 certificate used for signing and checking update packages from a Package.pfx
 * file beside the running assembly, and returns null instead of throwing when the file is missing
 * or cannot be opened.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

internal static class CertificateHelper
{
    private const string CERTIFICATE_PATH = "Package.pfx";

    private static string GetCertificateFileName()
    {
        var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        return !string.IsNullOrEmpty(directory) ? Path.Combine(directory, CERTIFICATE_PATH) : CERTIFICATE_PATH;
    }

    public static X509Certificate? GetCertificate(string password)
    {
        try
        {
            var filename = GetCertificateFileName();
            return File.Exists(filename) ? new X509Certificate(filename, password) : null;
        }
        catch
        {
            return null;
        }
    }
}
