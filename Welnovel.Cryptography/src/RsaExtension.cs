using System.Security.Cryptography;

namespace Welnovel.Cryptography
{
    /// <summary>
    /// Decryption with the RSA public key, which Decryptor uses to open the AES key of the strings this assembly
    /// keeps encrypted. The keys are not kept in this source and this decoder is not rebuilt: it refuses, so the
    /// hardware fingerprint and licence verification, which rest on it, refuse too.
    /// </summary>
    internal static class RsaExtension
    {
        internal static byte[] PublicDecrypt(this RSACryptoServiceProvider rsa, byte[] data)
        {
            throw new CryptographicException("Расшифровка открытым ключом недоступна.");
        }
    }
}
