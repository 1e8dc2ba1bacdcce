using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Welnovel.Cryptography;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Общие операции окна «О программе»: замена текста, ввод ключа лицензии по парам
    /// шестнадцатеричных цифр и приём ключа.
    /// </summary>
    public static class CommonAbout
    {
        /// <summary>Замена без учёта регистра</summary>
        public static string ReplaceEx(string text, string oldValue, string newValue)
        {
            return Regex.Replace(text, Regex.Escape(oldValue), (newValue ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>Клавиша вводит шестнадцатеричную цифру ключа</summary>
        public static bool IsConvertableKey(Key key)
        {
            return !string.IsNullOrEmpty(ConvertToString(key));
        }

        /// <summary>Шестнадцатеричная цифра клавиши; для прочих клавиш - пустая строка</summary>
        public static string ConvertToString(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9)
                return ((int)(key - Key.D0)).ToString(CultureInfo.InvariantCulture);
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
                return ((int)(key - Key.NumPad0)).ToString(CultureInfo.InvariantCulture);
            if (key >= Key.A && key <= Key.F)
                return ((char)('A' + (key - Key.A))).ToString();
            return string.Empty;
        }

        /// <summary>
        /// Лицензия этого компьютера на первый из продуктов, для которого ключ (подпись в виде пар
        /// шестнадцатеричных цифр, например "AB-CD-EF") проходит проверку; null, если ни для одного.
        /// </summary>
        public static License TakeLicense(string key, IEnumerable<string> products)
        {
            var hex = Regex.Replace(key ?? string.Empty, @"[\s-]", string.Empty);
            if (hex.Length == 0 || hex.Length % 2 != 0 || !Regex.IsMatch(hex, "^[0-9A-Fa-f]+$"))
                return null;
            var signature = Enumerable.Range(0, hex.Length / 2)
                .Select(i => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                .ToArray();
            foreach (var product in products.Where(p => !string.IsNullOrEmpty(p)))
            {
                try
                {
                    var license = new License { Product = product, Hardware = Welnovel.Cryptography.LicenseManager.Hardware, Signature = signature };
                    if (Welnovel.Cryptography.LicenseManager.Verify(license) == LicenseError.None)
                        return license;
                }
                catch (Exception ex)
                {
                    AboutDialog.Log(ex);
                }
            }
            return null;
        }
    }
}
