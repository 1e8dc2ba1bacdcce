/*
 * Shared helpers for the settings code. They provide the type-name list that decides which
 * properties count as plain values, a per-file mutex factory that host code can replace once, and
 * small string and path utilities for tab-joined lists, character sanitizing and folders under the
 * common root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.IO;

namespace Welnovel.CommonSettingsLibrary
{
    public static class CSLUtils
    {
        /// <summary>
        /// Compared with FullName. An enum's own name never matches System.Enum, so enums pass only
        /// where the base type is checked too, as in RegisterObject, and Copy skips them.
        /// </summary>
        public static string[] AllowedTypes = 
        {
            "System.Int32",
            "System.UInt32",
            "System.Enum",
            "System.Byte",
            "System.Int16",
            "System.UInt16",
            "System.Int64",
            "System.UInt64",
            "System.Single",
            "System.Double",
            "System.Boolean",
            "System.String"
        };

        private static Func<bool, string, Mutex> _fileMutexDelegate;

        public static Func<bool, string, Mutex> FileMutexDelegate
        {
            get { return _fileMutexDelegate; }
            // Once a non-null delegate is set, any further assignment throws; assigning null while
            // unset leaves it unset.
            set { if (_fileMutexDelegate != null) throw new Exception("FileMutexDelegate"); _fileMutexDelegate = value; }
        }

        private static Mutex CallFileMutexDelegate(bool initiallyOwned, string name)
        {
            var dele = FileMutexDelegate;
            // Without a delegate, each call returns a fresh unnamed mutex, and both arguments go
            // unused.
            return dele == null ? new Mutex(false) : dele(initiallyOwned, name);
        }

        public static void Copy(object source, object dest)
        {
            var sourcePropertyInfos = source.GetType().GetProperties();
            var destPropertyInfos = dest.GetType().GetProperties();
            foreach (var info in sourcePropertyInfos)
            {
                var info1 = info;
                // Only same-named properties of listed types are copied; a failing get or set is
                // logged and that property skipped.
                if (!AllowedTypes.Contains(info1.PropertyType.FullName)) continue;
                var destTargetInfo = destPropertyInfos.FirstOrDefault(a => a.Name == info1.Name);
                if (destTargetInfo == null) continue;
                try
                {
                    destTargetInfo.SetValue(dest, info1.GetValue(source, null), null);
                }
                catch (Exception ex)
                {
                    CSLStaticLog.Log(ex);
                }
            }
        }

        public static string ToString(Enum val)
        {
            var convertor = System.ComponentModel.TypeDescriptor.GetConverter(val.GetType());
            return convertor == null ? null : convertor.ConvertToString(val);
        }

        public const char Delimiter = '\t';

        public static string ToString(List<string> list)
        {
            var sb = new StringBuilder();
            foreach (var str in list)
            {
                sb.Append(str);
                // Every item, the last included, is followed by a tab: ["a", "b"] gives "a\tb\t".
                sb.Append(Delimiter);
            }
            return sb.ToString();
        }

        public static List<string> ToList(string elements)
        {
            // Empty parts are dropped, so the trailing tab vanishes and empty items from ToString
            // don't come back: "a\t\tb\t" gives ["a", "b"].
            return string.IsNullOrEmpty(elements) ? new List<string>() : elements.Split(Delimiter).Where(a => !string.IsNullOrEmpty(a)).ToList();
        }

        public static Mutex CreateFileMutex(string fileName)
        {
            // Backslashes become underscores because a kernel object name treats a backslash as a
            // namespace separator. For example, "C:\s\f.xml" gives the prefix followed by
            // "C:_s_f.xml".
            var fName = "Analytic31" + fileName.Replace("\\", "_");
            return CallFileMutexDelegate(false, fName);
        }

        public static void CreateHiddenDirectory(string path)
        {
            var info = new DirectoryInfo(path);
            if (info.Exists) return;
            info.Create();
            // Refresh reloads the new directory's attributes before Hidden is added; an existing
            // directory is left as it is.
            info.Refresh();
            info.Attributes |= FileAttributes.Hidden;
        }

        public static string MakeFileNameValid(string fileName)
        {
            return RepaceInvalidChars(fileName, Path.GetInvalidFileNameChars());
        }

        public static string MakeDirectoryNameValid(string dirName)
        {
            return RepaceInvalidChars(dirName, Path.GetInvalidPathChars());
        }

        private static string RepaceInvalidChars(string value, char[] chars)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                // Each invalid character becomes one hyphen, keeping the length: "a/b" gives
                // "a-b".
                if (chars.Any(a => a == c)) sb.Append("-");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        public static string GetConfigDirectory(string lastName)
        {
            // Only path-invalid characters are replaced, so separators in lastName produce nested
            // folders.
            return Path.Combine(CSLCommon.RootFolder, MakeDirectoryNameValid(lastName));
        }

        public static string MakePath(string delimiter, params string[] values)
        {
            var sb = new StringBuilder();
            foreach (var value in values)
            {
                sb.Append(value);
                sb.Append(delimiter);
            }
            // Drops the final delimiter: ("/", "a", "b") gives "a/b", and no values give an empty
            // string.
            return sb.Length > 0 ? sb.ToString(0, sb.Length - delimiter.Length) : string.Empty;
        }
    }

    internal class FakeDispose : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
