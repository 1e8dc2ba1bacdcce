using System;
using System.Reflection;

namespace Welnovel.Cryptography
{
    public static class AssemblyExtension
    {
        /// <summary>
        /// Получить публичный ключ сборки.
        /// </summary>
        /// <param name="assembly">Сборка.</param>
        /// <returns>Публичный ключ сборки либо пустой массив данных в случае ошибки.</returns>
        public static byte[] GetPublicKey(this Assembly assembly)
        {
            var assemblyKey = assembly.GetName().GetPublicKey();
            // A key shorter than 12 bytes gives an empty array instead of an exception.
            if (assemblyKey.Length < 12) return new byte[0];

            // Drops the first 12 bytes of the key blob and keeps the rest.
            byte[] key = new byte[assemblyKey.Length - 12];
            Buffer.BlockCopy(assemblyKey, 12, key, 0, assemblyKey.Length - 12);
            return key;
        }
    }
}
