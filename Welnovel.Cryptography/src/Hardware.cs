/*
 * Produces a machine fingerprint as text by querying two WMI classes and reading chosen properties
 * from every instance; the class and property names are decrypted at run time. ISignable.Buffer
 * turns that text into UTF-8 bytes, which LicenseManager hashes and compares with a license's
 * Hardware field.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace Welnovel.Cryptography
{
    internal sealed class Hardware : ISignable
    {
        private static string WmiData
        {
            get
            {
                // Writes one line per property per instance, in the order given; a missing value
                // becomes an empty line, so each instance always adds the same number of lines.
                Func<string, string[], string> wmiGetProperties = (path, properties) =>
                {
                    var data = new StringBuilder();
                    
                    using (var mc = new ManagementClass(path))
                    {
                        foreach (ManagementObject mo in mc.GetInstances())
                        {
                            foreach (string prop in properties)
                            {
                                data.AppendLine((mo.Properties[prop].Value ?? string.Empty).ToString());
                            }
                        }
                    }

                    return data.ToString();
                };
                // The first class contributes three properties per instance and the second two.
                // Every read of this property reruns both queries and all the decryptions.
                return wmiGetProperties(Decryptor.DecryptAsString(new byte[] { 2, 251, 70, 197, 116, 115, 143, 135, 184, 122, 14, 49, 162, 154, 179, 68 }),
                        new string[] {
                            Decryptor.DecryptAsString(new byte[] { 72, 94, 176, 239, 232, 163, 69, 161, 62, 179, 15, 223, 155, 170, 66, 236 }),
                            Decryptor.DecryptAsString(new byte[] { 99, 28, 109, 1, 43, 125, 200, 55, 192, 0, 249, 134, 42, 20, 142, 23 }),
                            Decryptor.DecryptAsString(new byte[] { 99, 18, 214, 46, 157, 81, 173, 162, 21, 124, 58, 114, 130, 162, 243, 83 })
                        })
                       + wmiGetProperties(Decryptor.DecryptAsString(new byte[] { 46, 65, 206, 238, 183, 50, 63, 33, 198, 100, 144, 254, 222, 145, 54, 11 }),
                        new string[] {
                            Decryptor.DecryptAsString(new byte[] { 113, 57, 126, 130, 88, 236, 165, 255, 117, 114, 110, 146, 230, 7, 102, 60 }),
                            Decryptor.DecryptAsString(new byte[] { 206, 185, 152, 15, 142, 120, 104, 202, 233, 64, 211, 40, 18, 239, 0, 219 })
                        });
            }
        }

        byte[] ISignable.Buffer
        {
            get
            {
                List<byte> buffer = new List<byte>();

                // A machine that yields no text gives an empty buffer, whose hash is then compared
                // like any other.
                if (!string.IsNullOrEmpty(WmiData)) buffer.AddRange(Encoding.UTF8.GetBytes(WmiData));

                return buffer.ToArray();
            }
        }
    }
}
