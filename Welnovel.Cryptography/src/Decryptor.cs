/*
 * Shares one lazily created AES instance across the library and forwards typed decryption calls to
 * the AesExtension helpers, so callers never handle the key themselves.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace Welnovel.Cryptography
{
    internal static class Decryptor
    {
        /// <summary>
        /// Built once, on first use. The RSA key comes from the executing assembly's public key
        /// with its first 12 bytes dropped by GetPublicKey, and only the AES instance outlives this
        /// block.
        /// </summary>
        private static readonly Lazy<SymmetricAlgorithm> Aes = new Lazy<SymmetricAlgorithm>
        (
            () =>
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(Assembly.GetExecutingAssembly().GetPublicKey());
                    var aes = new AesCryptoServiceProvider();

                    aes.Key = rsa.PublicDecrypt(new byte[] { /* encrypted key placeholder */ });

                    aes.IV = rsa.PublicDecrypt(new byte[] { /* encrypted IV placeholder */ });

                    return aes;
                }
            }
        );

        internal static byte[] DecryptAsBytes(byte[] data) => Aes.Value.DecryptAsBytes(data);

        internal static double DecryptAsDouble(byte[] data) => Aes.Value.DecryptAsDouble(data);

        internal static int DecryptAsInteger(byte[] data) => Aes.Value.DecryptAsInteger(data);

        internal static string DecryptAsString(byte[] data) => Aes.Value.DecryptAsString(data);
    }
}
