/*
 * Extension methods that encrypt and decrypt with any SymmetricAlgorithm, using its current Key,
 * IV and mode. The typed overloads first turn values into bytes, with BitConverter in the
 * machine's byte order or with UTF-8, so a value must be decrypted with the matching typed method.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Welnovel.Cryptography
{
    public static class AesExtension
    {
        public static byte[] DecryptAsBytes(this SymmetricAlgorithm algorithm, byte[] data)
        {
            // The ciphertext is read through the decryptor and copied into a fresh buffer, so a
            // wrong key or bad padding surfaces as an exception from CopyTo.
            using (var crypto = new CryptoStream(new MemoryStream(data), algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (var stream = new MemoryStream())
                {
                    crypto.CopyTo(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// Reads the first eight plaintext bytes, and shorter plaintext throws; DecryptAsInteger
        /// likewise needs at least four.
        /// </summary>
        public static double DecryptAsDouble(this SymmetricAlgorithm algorithm, byte[] data)
            => System.BitConverter.ToDouble(algorithm.DecryptAsBytes(data), 0);

        public static int DecryptAsInteger(this SymmetricAlgorithm algorithm, byte[] data)
            => System.BitConverter.ToInt32(algorithm.DecryptAsBytes(data), 0);

        public static string DecryptAsString(this SymmetricAlgorithm algorithm, byte[] data)
            => Encoding.UTF8.GetString(algorithm.DecryptAsBytes(data));

        public static byte[] Encrypt(this SymmetricAlgorithm algorithm, byte[] data)
        {
            using (var stream = new MemoryStream())
            {
                using (var crypto = new CryptoStream(stream, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                    // Writes the final padded block into the stream before ToArray; without it the
                    // last block would be missing from the result.
                    crypto.FlushFinalBlock();
                    return stream.ToArray();
                }
            }
        }

        public static byte[] Encrypt(this SymmetricAlgorithm algorithm, double value)
            => algorithm.Encrypt(System.BitConverter.GetBytes(value));

        public static byte[] Encrypt(this SymmetricAlgorithm algorithm, int value)
            => algorithm.Encrypt(System.BitConverter.GetBytes(value));

        public static byte[] Encrypt(this SymmetricAlgorithm algorithm, string value)
            => algorithm.Encrypt(Encoding.UTF8.GetBytes(value));
    }
}
