/*
 * Fixes the application's data and log folders under the common application data directory. It
 * reads, writes and deletes files while holding a named machine-wide mutex for each file path. The
 * mutex name is built from the lowercased path, so processes using these helpers on the same file
 * exclude each other. Each operation waits only briefly for the mutex and gives up rather than
 * blocking. Exceptions are logged, and LoadFile returns null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using System.Windows;

namespace Welnovel.PeripheryPlugin.Common
{
    public static class StorageHelper
    {
        static StorageHelper()
        {
            // RootPath depends on the entry assembly's name, so different executables get separate
            // folders; LogPath is the same for all.
            RootPath =
           Path.Combine(
               Environment.GetFolderPath(
                   Environment.SpecialFolder.CommonApplicationData),
               Path.Combine("Welnovel", GetName()));

            LogPath =
           Path.Combine(
               Environment.GetFolderPath(
                   Environment.SpecialFolder.CommonApplicationData),
               Path.Combine("Welnovel", "Logs", "PanelPeriphery"));
        }

        private static string GetName()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var name = "DefaultName";
            if (entryAssembly != null)
            {
                name = Path.GetFileNameWithoutExtension(entryAssembly.GetName().CodeBase);
            }

            return name;
        }

        public static string RootPath { get; private set; }

        public static string LogPath { get; private set; }

        public static Mutex GetFileMutex(string fileName)
        {
            // The "Global\" prefix makes the mutex visible across sessions. Backslashes are
            // replaced and case is folded, so "C:\Data\M.bin" gives
            // "Global\PanelPeripheryc:_data_m.bin".
            return new Mutex(false, @"Global\PanelPeriphery" + fileName.ToLowerInvariant().Replace("\\", "_"));
        }

        private static void MutexBusy(string file)
        {
            StaticLog.LogError("Мютекс занят {0}", file);
        }
        public static MemoryStream LoadFile(string file)
        {
            Mutex mutex = null;

            try
            {
                mutex = GetFileMutex(file);
                // Waits up to 500 ms; if the mutex is still busy, it logs and returns null.
                if (!mutex.WaitOne(500))
                {
                    // Если мютекс занят
                    MutexBusy(file);
                    return null;
                }

                using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    // The whole file is copied into memory and rewound, so the caller reads it
                    // without the lock and owns the returned stream.
                    var memStream = new MemoryStream();
                    fileStream.CopyTo(memStream);
                    memStream.Position = 0;

                    mutex.ReleaseMutex();
                    return memStream;
                }
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc, false);

                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                }
            }

            return null;
        }
        public static void DeleteFile(string file)
        {
            Mutex mutex = null;
            var locked = false;
            try
            {
                mutex = GetFileMutex(file);
                // Waits only 300 ms; if the mutex is busy, nothing is deleted and nothing is
                // logged.
                if (mutex.WaitOne(300))
                {
                    locked = true;
                    File.Delete(file);
                }
            }
            catch (Exception exc)
            {
                StaticLog.Log(exc, false);
            }
            finally
            {
                // The locked flag ensures the mutex is released only when WaitOne actually
                // acquired it.
                if (mutex != null && locked)
                {
                    mutex.ReleaseMutex();
                }
            }

        }
        public static void SaveToFile(MemoryStream memStream, string file)
        {
            Mutex mutex = null;
            var locked = false;

            try
            {
                var path = Path.GetDirectoryName(file);

                // A file name with no directory part is rejected and logged.
                if (string.IsNullOrEmpty(path))
                {
                    StaticLog.LogError("Пустая директоря {0}", file);
                    return;
                }

                if (!Directory.Exists(path))
                {
                    // The directory is created before the lock is taken, so this part runs even
                    // when the save later gives up.
                    Directory.CreateDirectory(path);
                }

                mutex = GetFileMutex(file);

                // Проверяем в течение 0.5 секунды. Если в течение этого времени save занят, то просто выходим
                if (!mutex.WaitOne(500))
                {
                    // Если мютекс занят
                    return;
                }

                locked = true;
                // WriteTo writes the whole buffer whatever the position; resetting it also leaves
                // the caller's stream rewound.
                memStream.Position = 0;

                // FileMode.Create truncates an existing file before writing.
                using (var fileStream = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    memStream.WriteTo(fileStream);
                }

            }
            catch (Exception exc)
            {
                StaticLog.Log(exc, false);
            }
            finally
            {
                if (mutex != null && locked)
                {
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
