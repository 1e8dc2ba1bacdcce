/*
 * Writes MSD scans to a temporary file. The constructor opens a new file under the temp folder
 * while impersonating the secure user and hands the stream to MsdScanWriter. Scans then pass
 * through to that writer. Dispose finishes the writer and then empties the temp folder.
 */
using System;
using System.Globalization;
using System.IO;
using Welnovel.Chromatogram.Manager;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    public class MsdScanFileWriter : IDisposable
    {
        private readonly MsdScanWriter _scanWriter;
        private string _fileName;

        public MsdScanFileWriter(A4MSD.Model.Classes.A4MSDSettings settings, A4MSD.Model.Classes.DeviceMethod method)
        {
            using (SecureUser.TryImpersonate())
            {
                // FileMode.Create overwrites any existing file. FileShare.Read lets other readers
                // open the file while this stream writes to it.
                _scanWriter = new MsdScanWriter(new FileStream(MsdFileName, FileMode.Create, FileAccess.Write, FileShare.Read), settings, method);
            }
        }

        public void WriteScan(ScanBuilded scan)
        {
            _scanWriter.WriteScan(scan);
        }

        public string MsdFileName
        {
            get
            {
                using (SecureUser.TryImpersonate())
                {
                    // The name is chosen once and cached, so later reads return the file that was
                    // opened.
                    if (_fileName != null) return _fileName;
                    try
                    {
                        var date = DateTime.Now;
                        while (true)
                        {
                            // The name is built from the local time to the second with the
                            // invariant culture, for example msd[<date> <HH-mm-ss>].tmp.
                            var fileName = Path.Combine(TempFolder, String.Format("msd[{0}].{1}", date.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture), "tmp"));
                            if (!File.Exists(fileName))
                            {
                                _fileName = fileName;
                                break;
                            }
                            // If a file already has this second's name, the next second is tried
                            // until a free name is found.
                            date = date.AddSeconds(1);
                        }
                    }
                    catch
                    {
                        // Any failure falls back to a unique file in the system temp path.
                        // Path.GetTempFileName creates that file empty, and FileMode.Create then
                        // reuses it.
                        _fileName = Path.GetTempFileName();
                    }
                    return _fileName;
                }
            }
        }

        public int MsdScanCount
        {
            get { return _scanWriter.MsdScanCount; }
        }

        /// <summary>
        /// Evaluated on every access. It makes sure the Temp folder under Analytic3DataPath.Root
        /// exists and returns the system temp path if anything throws.
        /// </summary>
        private string TempFolder
        {
            get
            {
                try
                {
                    var folder = Path.Combine(Analytic3DataPath.Root, "Temp");
                    using (SecureUser.TryImpersonate())
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                    }
                    return folder;
                }
                catch
                {
                    return Path.GetTempPath();
                }
            }
        }

        public void ClearTempDirectory()
        {
            using (SecureUser.TryImpersonate())
            {
                try
                {
                    // When the fallback system temp path is in use it is never cleared, so only
                    // the application's own Temp folder gets emptied.
                    if (String.Equals(TempFolder, Path.GetTempPath(), StringComparison.InvariantCultureIgnoreCase)) return;
                    // All files in all subfolders are deleted first, because Directory.Delete
                    // without the recursive flag only removes empty directories.
                    foreach (var file in Directory.EnumerateFiles(TempFolder, "*", SearchOption.AllDirectories))
                    {
                        File.Delete(file);
                    }
                    foreach (var directory in Directory.EnumerateDirectories(TempFolder))
                    {
                        // A failure on one directory is skipped so the others are still tried. A
                        // failed file delete above ends the whole pass through the outer catch.
                        try
                        {
                            Directory.Delete(directory);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public void Dispose()
        {
            _scanWriter.Dispose();
            // Runs after the scan writer has finished its save.
            ClearTempDirectory();
        }

        public void FinishSave()
        {
            _scanWriter.FinishSave();
        }
    }
}
