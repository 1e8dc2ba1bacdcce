/*
 * Computes the MD5 hash of a file's whole contents and returns it as uppercase hex without dashes,
 * or null if opening, reading or hashing throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Welnovel.Panel.UI.Helpers
{
    class Md5Calculator
    {
        public static string Calc(string path)
        {
            try
            {
                using (FileStream file = File.OpenRead(path))
                {
                    var md5 = new MD5CryptoServiceProvider();
                    var buf = new byte[file.Length];
                    file.Read(buf, 0, (int) file.Length);
                    return BitConverter.ToString(md5.ComputeHash(buf)).Replace("-", String.Empty);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
