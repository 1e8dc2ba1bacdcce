/*
 * Keeps every license of the process in one observable collection, filled from XML files in a
 * shared application-data folder, and signs and checks those licenses. Sign covers each license's
 * buffer with a caller's private DSA key. Verify checks that signature with an embedded public
 * key, then the validity window, then the machine hash. Licenses loads from disk on first access,
 * License.Error calls Verify, and Save writes the collection back as one file per product.
 */
using Welnovel.Cryptography.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Welnovel.Cryptography
{
    /// <summary>
    /// Менеджер лицензий. Отвечает за загрузку и сохранение лицензиий.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// The public key blob is decrypted through Decryptor on first use and kept for the life of
        /// the process.
        /// </summary>
        private static readonly Lazy<DSACryptoServiceProvider> PublicDsa = new Lazy<DSACryptoServiceProvider>
        (
            () =>
            {
                var dsa = new DSACryptoServiceProvider();

                dsa.ImportCspBlob(Decryptor.DecryptAsBytes(new byte[] { /* encrypted public key placeholder */ }));

                return dsa;
            }
        );

        private static readonly Lazy<HashAlgorithm> Sha1 = new Lazy<HashAlgorithm>(() => new SHA1CryptoServiceProvider());

        /// <summary>
        /// Computes a SHA-1 digest; it is used to hash the hardware text for comparison with
        /// License.Hardware.
        /// </summary>
        internal static byte[] Hash(byte[] data) => Sha1.Value.ComputeHash(data);

        private const string LicenseExtension = ".xml";

        private static readonly string LicenseDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", "Licenses");

        /// <summary>
        /// The fingerprint is computed and hashed once per process, so hardware changes after the
        /// first read go unseen until a restart.
        /// </summary>
        private static readonly Lazy<byte[]> LazyHardware = new Lazy<byte[]>(() => LicenseManager.Hash(((ISignable)new Hardware()).Buffer));

        /// <summary>
        /// Хэшированный список оборудования.
        /// </summary>
        public static byte[] Hardware => LazyHardware.Value;

        private const int StartYear = 2000;

        /// <summary>
        /// The layout is one byte of days in tens, then, only when that byte is non-zero, the year
        /// minus 2000, the month and the day, then the signature bytes if given. For Days10 3 the
        /// prefix is four bytes; for Days10 0 it is one byte and the date is dropped.
        /// </summary>
        internal static byte[] EncodeSignature(byte days, DateTime date, byte[] signature = null)
        {
            var buffer = new List<byte> { days };

            if (days > 0)
            {
                // The byte holds the year exactly only for 2000 through 2255.
                buffer.Add((byte)(date.Year - StartYear));
                buffer.Add((byte)(date.Month));
                buffer.Add((byte)(date.Day));
            }

            if (signature != null) buffer.AddRange(signature);
            return buffer.ToArray();
        }

        /// <summary>
        /// Reverses EncodeSignature: fills days and date from the prefix and returns the remaining
        /// signature bytes. The defaults are 0 and today, so a license with no time limit reads
        /// back today's date.
        /// </summary>
        internal static byte[] DecodeSignature(byte[] signature, out byte days, out DateTime date)
        {
            days = 0;
            date = DateTime.Today;
            try
            {
                // Защита
                if (signature.Length != 0)
                {
                    days = signature[0];
                }

                // If days is set but there are fewer than four bytes, the date stays today and
                // Skip(4) below returns an empty array.
                if (days > 0 && signature.Length > 3)
                {
                    date = new DateTime(signature[1] + StartYear, signature[2], signature[3]);
                }

                return signature.Skip(days > 0 ? 4 : 1).ToArray();
            }
            catch
            {
                // An impossible date such as month 13, or a null array, ends here with an empty
                // result; days may already hold the first byte.
                return new byte[0];
            }
        }

        private static readonly Lazy<ObservableCollection<License>> LazyLicenses = new Lazy<ObservableCollection<License>>
        (
            () => new ObservableCollection<License>()
        );

        /// <summary>
        /// Коллекция лицензий.
        /// </summary>
        public static ObservableCollection<License> Licenses
        {
            get
            {
                // Load returns before touching the collection when the folder is absent, but the
                // Value read below creates it anyway, so this getter loads at most once.
                if (!LazyLicenses.IsValueCreated) Load();
                return LazyLicenses.Value;
            }
        }

        /// <summary>
        /// Подписать лицензии.
        /// </summary>
        /// <param name="privateDsa">Закрытый ключ DSA-алгоритма. Ключ не сохраняется.</param>
        public static void Sign(DSACryptoServiceProvider privateDsa)
        {
            foreach (var license in Licenses)
            {
                // The signed data is the license's own buffer. The new Signature prefixes the same
                // Days10 and Date, so the setter decodes them back unchanged.
                license.Signature = EncodeSignature(license.Days10, license.Date, privateDsa.SignData(((ISignable)license).Buffer));
            }
        }

        private const string Symbols = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+-*/!@#$%^&*()`|\\=?><;:'№";

        private static string Generate(int count)
        {
            var str = new StringBuilder();
            using (var rnd = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                for (int j = 0; j < count; j++)
                {
                    rnd.GetBytes(bytes);
                    // Maps the random 32-bit value into [0, 1) and scales it by the symbol count;
                    // Min keeps the index at or below the last symbol.
                    var i = (int)(BitConverter.ToUInt32(bytes, 0) / (uint.MaxValue + 1.0) * Symbols.Length);
                    i = Math.Min(i, Symbols.Length - 1);
                    str.Append(Symbols[i]);
                }
            }
            return str.ToString();
        }

        private static Dictionary<string, string> _dicRunTimeKey = new Dictionary<string, string>();

        /// <summary>
        /// Each product text gets one random 65-character key for the lifetime of the process,
        /// created on first request and reused after that.
        /// </summary>
        public static string GetRunTimeKey(string productText)
        {
            string key;
            if (!_dicRunTimeKey.TryGetValue(productText, out key))
            {
                key = Generate(65);
                _dicRunTimeKey[productText] = key;
            }
            return key;
        }

        public static string GetRunTimeKey(License license)
        {
            return GetRunTimeKey(license.Product);
        }

        /// <summary>
        /// Проверить лицензию.
        /// </summary>
        /// <param name="license">Проверяемая лицензия.</param>
        /// <returns>Ошибка лицензии (LicenseError).</returns>
        public static LicenseError Verify(License license)
        {
            if (license == null) return LicenseError.Missed;
            // A license carrying the process key for its product passes at once, skipping the
            // signature, date and hardware checks.
            if (license.GetRunTimeKey() == GetRunTimeKey(license)) return LicenseError.None;
            // The buffer is rebuilt from the current fields and checked against the signature
            // bytes left after the prefix. Any exception in decoding or verifying counts as a bad
            // signature.
            try
            {
                // Проверка подписи
                if (!PublicDsa.Value.VerifyData(((ISignable)license).Buffer, DecodeSignature(license.Signature, out byte days10, out DateTime date)))
                {
                    return LicenseError.Signature;
                }
            }
            catch
            {
                return LicenseError.Signature;
            }

            if (license.Days > 0)
            {
                // Проверка времени действия
                var today = DateTime.Today;
                // The license is valid from Date through Date plus Days, inclusive. With Days10 3,
                // a day exactly 30 days after Date still passes, and 31 days after it is expired.
                if (today < license.Date || today > license.Date.AddDays(license.Days))
                {
                    return LicenseError.Expired;
                }
            }

            // An empty Hardware means there is no machine binding; otherwise it must equal this
            // machine's hashed fingerprint byte for byte.
            try
            {
                // Проверка оборудования
                if (license.Hardware != null && license.Hardware.Length != 0 &&
                    !license.Hardware.SequenceEqual(Hardware))
                {
                    return LicenseError.Hardware;
                }
            }
            catch
            {
                return LicenseError.Hardware;
            }

            return LicenseError.None; // Без ошибок.
        }

        public static bool Verify(string products)
        {
            // Splits a product list on space, newline, tab, '|' and '_', trimming pieces and
            // dropping empty ones, so "A|B" gives A and B.
            var split = new Func<string, string[]>
            (
                str => str.Split(new[] { ' ', '\n', '\t', '|', '_' })
                       .Select(s => s.Trim()) // Удаляем пробелы вокруг
                       .Where(s => !string.IsNullOrEmpty(s)) // Пустые не учитываем
                       .ToArray()
            );
            var verifyProducts = split(products);

            // Returns true when any license shares at least one product token with the request and
            // verifies without error; "A_B" matches a license for "B C".
            return Licenses
                    .Select(license => new { license, values = split(license.Product) })
                    .Where(par => par.values.Intersect(verifyProducts).Any())
                    .Select(par => par.license)
                    .Any(license => LicenseManager.Verify(license) == LicenseError.None);
        }


        /// <summary>
        /// Загрузить лицензии в коллекцию.
        /// </summary>
        /// <param name="directory">Директория расположения файлов лицензий. 
        /// Если не задана (null или пустая строка), то лицензии загружаются из 
        /// ProgramData\Welnovel\Licenses.</param>
        public static void Load(string directory = null)
        {
            if (string.IsNullOrEmpty(directory)) directory = LicenseDirectory;

            if (!Directory.Exists(directory)) return;

            // Clears the existing collection in place, so the instance handed out by Licenses
            // stays the same.
            LazyLicenses.Value.Clear();

            foreach (var file in Directory.EnumerateFiles(directory, $"*{LicenseExtension}", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    // A file that fails to read or deserialize is skipped, and the remaining files
                    // still load.
                    LazyLicenses.Value.Add(Serializer.DeserializeFromXml<License>(file));
                }
                catch { /* Нечитаемые файлы не загружаем */ }
            }
        }

        /// <summary>
        /// Сохранить лицензию.
        /// </summary>
        /// <param name="license">Лицензия, которую необходимо сохранить.</param>
        /// <param name="directory">Директория для сохранения файлов лицензий. 
        /// Если не задана (null или пустая строка), то лицензии сохраняются в 
        /// ProgramData\Welnovel\Licenses.</param>
        public static void Save(License license, string directory = null)
        {
            if (string.IsNullOrEmpty(directory)) directory = LicenseDirectory;
            Directory.CreateDirectory(directory);
            // The file name is the product plus .xml, so two licenses with the same product
            // overwrite each other.
            Serializer.SerializeToXml(license, Path.Combine(directory, license.Product + LicenseExtension));
        }

        /// <summary>
        /// Сохранить лицензии.
        /// </summary>
        /// <param name="directory">Директория для сохранения файлов лицензий. 
        /// Если не задана (null или пустая строка), то лицензии сохраняются в 
        /// ProgramData\Welnovel\Licenses.</param>
        public static void Save(string directory = null)
        {
            if (string.IsNullOrEmpty(directory)) directory = LicenseDirectory;

            if (Directory.Exists(directory))
            {
                foreach (var file in Directory.EnumerateFiles(directory, $"*{LicenseExtension}", SearchOption.TopDirectoryOnly))
                {
                    File.Delete(file);
                }
            }

            // The error flags are taken once, before any writing, because each read of Error
            // reruns Verify.
            var isError = Licenses.Select(license => license.Error != LicenseError.None).ToArray();

            for (int i = 0; i < Licenses.Count; i++)
            {
                // Failing licenses are written first and valid ones after, so when a failing and a
                // valid license share a product name, the valid file is the one left on disk.
                if (isError[i]) Save(Licenses[i], directory);
            }

            for (int i = 0; i < Licenses.Count; i++)
            {
                if (!isError[i]) Save(Licenses[i], directory);
            }
        }
    }
}
