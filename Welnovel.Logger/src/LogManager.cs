/*
 * Finds a log root folder (a registry value, or a folder under common application data) and treats
 * every subdirectory path below it as a log source that holds timestamped log files. Writers get a
 * new file named from the current time. Readers go from a source to parsed file names, then to
 * per-file entry streams, which are merged into one sequence ordered by timestamp. Sweep deletes
 * old files, gzips the rest and removes empty source folders, while Export and Import move files
 * between the root and a package archive. The root is resolved once and shared by every member for
 * the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using System.IO.Compression;
using System.Reflection;
using Welnovel.Logger.Helpers;

namespace Welnovel.Logger
{
    public static class LogManager
    {
        /// <summary>
        /// Runs only on first access, so later registry changes are not seen; falls back to the
        /// default folder when the key or its Path value is absent.
        /// </summary>
        static readonly Lazy<string> LazyRoot = new Lazy<string>(() =>
        {
            object path = null;
            using (RegistryKey hklm = Registry.LocalMachine)
            using (RegistryKey key = hklm.OpenSubKey(@"Software\Welnovel\Logs"))
                if (key != null)
                    path = key.GetValue(@"Path");

            return path == null ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", "Logs") : path.ToString();
        });

        public static string RootPath
        {
            get
            {
                return LazyRoot.Value;
            }
        }

        /// <summary>
        /// Walks depth-first with each level sorted by name, so every parent comes before its
        /// children: a root holding A, which holds B, yields "A" then "A\B".
        /// </summary>
        static IEnumerable<string> GetSources(string rootPath)
        {
            if (Directory.Exists(rootPath))
                foreach (var sourcePath in Directory.EnumerateDirectories(rootPath).OrderBy(s => s))
                {
                    var name = Path.GetFileName(sourcePath);
                    yield return name;
                    foreach (var source in GetSources(sourcePath))
                        yield return Path.Combine(name, source);
                }
        }

        public static IEnumerable<string> Sources
        {
            get { return GetSources(RootPath); }
        }

        static string GetSourcePath(string source)
        {
            return Path.Combine(RootPath, source);
        }

        /// <summary>
        /// Tries file names starting at the current time, one second later each time a name is
        /// taken, until a new file can be created.
        /// </summary>
        public static ILogWriter GetLogWriter(string source, string suffix = null)
        {
            var sourcePath = GetSourcePath(source);
            Directory.CreateDirectory(sourcePath);

            var now = DateTime.Now;
            for (;;)
            {
                var filename = Path.Combine(sourcePath, LogFileName.Convert(now, suffix) + ".log");
                if (!File.Exists(filename))
                {
                    try
                    {
                        // The first entry records the name and version of the assembly that called
                        // GetLogWriter.
                        var result = new StreamLogWriter(filename, 8192);
                        var assemblyName = Assembly.GetCallingAssembly().GetName();
                        result.Write("Log", "Assembly: {0}, Version: {1}", assemblyName.Name, assemblyName.Version);
                        return result;
                    }
                    catch (IOException)
                    {
                        // The file appeared between the check and the create, so the next pass
                        // sees it exists and moves to the next second; any other IOException is
                        // rethrown.
                        if (File.Exists(filename))
                            continue;

                        throw;
                    }
                }
                now = now.AddSeconds(1);
            }
        }

        static IEnumerable<LogFileName> GetLogFileNames(string source)
        {
            var sourcePath = GetSourcePath(source);
            if (Directory.Exists(sourcePath))
                foreach (var path in Directory.EnumerateFiles(sourcePath, "????-??-?? ??-??-??*" + ".log" + "*"))
                {
                    var filename = Path.GetFileName(path);
                    var n = filename.LastIndexOf(".log", StringComparison.CurrentCultureIgnoreCase);
                    DateTime dt;
                    string suffix;
                    if (LogFileName.Convert(filename.Substring(0, n), out dt, out suffix))
                        yield return new LogFileName(dt, suffix, filename.Length != n + ".log".Length, source, path);
                }
        }

        /// <summary>
        /// Walks files newest first and skips those starting at or after the end time. It stops
        /// after the first file starting at or before the start time, because that file can still
        /// hold later entries. For files at 08:00, 10:00 and 12:00 with a 09:00–11:00 range, it
        /// yields 10:00 and 08:00. Entries inside the files are not filtered.
        /// </summary>
        static IEnumerable<LogFileName> GetLogFileNames(string source, DateTime from, DateTime to)
        {
            foreach (var logFile in GetLogFileNames(source).OrderByDescending(file => file.DateTime))
            {
                if (logFile.DateTime >= to)
                    continue;

                yield return logFile;

                if (logFile.DateTime <= from)
                    break;
            }
        }

        static IEnumerable<LogEntry> GetLogEntries(LogFileName logFileName)
        {
            // A synthetic entry with the file's start time and path marks where each file begins
            // in merged output.
            yield return new LogEntry(LogEntry.Convert(logFileName.DateTime), "Log", string.Empty, logFileName.Path) { FileName = logFileName };
            using (var reader = new StreamLogReader(logFileName.Path, logFileName.IsCompressed))
                foreach (var entry in reader)
                {
                    entry.FileName = logFileName;
                    yield return entry;
                }
        }

        /// <summary>
        /// Merges several time-ordered streams by repeatedly taking the entry with the smallest
        /// timestamp string, compared ordinally; on a tie the earlier stream in the list wins.
        /// </summary>
        static IEnumerable<LogEntry> GetLogEntries(IEnumerable<LogFileName> logFileNames)
        {
            var items = logFileNames.Select(file => GetLogEntries(file).GetEnumerator()).ToList();
            // Keeps every enumerator, so the finally block disposes each one, even those already
            // removed or left unfinished when the caller stops early.
            var enumerators = items.ToArray();
            try
            {
                // Goes backwards so RemoveAt does not shift indices that are still to be visited.
                for (var i = items.Count - 1; i >= 0; i--)
                    if (!items[i].MoveNext())
                        items.RemoveAt(i);

                string previous = null;
                while (items.Count > 0)
                {
                    var min = items[0];
                    for (var i = 1; i < items.Count; i++)
                        if (String.CompareOrdinal(min.Current.DateTime, items[i].Current.DateTime) > 0)
                            min = items[i];

                    // CompareOrdinal treats null as smaller, so the first entry never triggers the
                    // marker. Later, a marker entry is emitted whenever timestamps go backwards.
                    if (String.CompareOrdinal(previous, min.Current.DateTime) > 0)
                        yield return new LogEntry(min.Current.DateTime, "Log", string.Empty, "Нарушение порядка следования записей");

                    previous = min.Current.DateTime;
                    yield return min.Current;
                    if (!min.MoveNext())
                        items.Remove(min);
                }
            }
            finally
            {
                foreach (var enumerator in enumerators)
                    enumerator.Dispose();
            }
        }

        public static IEnumerable<LogEntry> GetLogEntries(IEnumerable<string> sources, DateTime from, DateTime to)
        {
            // Entries from all sources and all matching files come out as one timestamp-ordered
            // stream.
            return GetLogEntries(sources.SelectMany(source => GetLogFileNames(source, from, to), (source, file) => file));
        }

        public static IEnumerable<LogEntry> GetLastLogEntries(IEnumerable<string> sources)
        {
            // Takes only the newest file of each source and drops sources that have no files.
            return GetLogEntries(
                sources
                .Select(source => new { source, file = GetLogFileNames(source).OrderByDescending(file => file.DateTime).FirstOrDefault() })
                .Where(f => f.file != null)
                .Select(f => f.file)
                );
        }

        public static IEnumerable<LogEntry> GetLogEntries(IEnumerable<string> sources, string suffix)
        {
            return GetLogEntries(sources.SelectMany(source => GetLogFileNames(source).Where(file => file.Suffix == suffix), (source, file) => file));
        }

        /// <summary>
        /// Writes filename.gz only when the file is non-empty, then truncates and deletes the
        /// original unless delete is false. FileShare.None makes this throw if another handle
        /// blocks exclusive access.
        /// </summary>
        static void Compress(string filename, bool delete = true)
        {
            if (!File.Exists(filename))
                return;

            using (var responseStream = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                if (responseStream.Length > 0)
                    using (var zipStream = new FileStream(filename + ".gz", FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var gZipStream = new GZipStream(zipStream, CompressionMode.Compress))
                        responseStream.CopyTo(gZipStream, 8192);

                if (delete)
                    responseStream.SetLength(0);
            }

            if (delete)
                File.Delete(filename);
        }

        static void Sweep(string source, int daysToKeep)
        {
            // Zero or negative keeps everything. Age is judged by last write time, not by the time
            // in the file name.
            if (daysToKeep > 0)
            {
                DateTime now = DateTime.Now;
                var datetimeToKeep = now.AddDays(-daysToKeep);
                foreach (var file in GetLogFileNames(source).Where(file => File.GetLastWriteTime(file.Path) < datetimeToKeep))
                    try
                    {
                        File.Delete(file.Path);
                    }
                    catch
                    {
                    }
            }

            // The file list is read again, so files deleted above are not compressed.
            foreach (var file in GetLogFileNames(source).Where(file => !file.IsCompressed))
                try
                {
                    Compress(file.Path);
                }
                catch
                {
                }

            try
            {
                // A non-recursive delete fails on any non-empty folder, and the failure is
                // ignored, so only emptied source folders are removed.
                Directory.Delete(GetSourcePath(source));
            }
            catch
            {
            }
        }

        public static void Sweep(string source, bool resursive, int daysToKeep = 0)
        {
            if (resursive)
                foreach (var subsource in GetSources(GetSourcePath(source)).Reverse())
                    Sweep(Path.Combine(source, subsource), daysToKeep);

            Sweep(source, daysToKeep);
        }

        static void Export(IEnumerable<string> filenames, string filename)
        {
            // Files are added to the package relative to RootPath.
            using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            using (var package = System.IO.Packaging.Package.Open(fileStream, FileMode.Create))
                package.AddFiles(RootPath, filenames);
        }

        public static void Export(IEnumerable<LogEntry> logEntries, string filename)
        {
            // Entries without a file, or whose file has no path, are skipped. The synthetic
            // file-start entries carry a file, so they count.
            var paths = logEntries.Where(entry => entry.FileName != null).Where(entry => !string.IsNullOrEmpty(entry.FileName.Path)).Select(entry => entry.FileName.Path).Distinct().ToArray();
            // When no paths remain, no output file is created.
            if (paths.Any())
                Export(paths, filename);
        }

        public static void Export(string suffix, string filename)
        {
            var paths = Sources.SelectMany(source => GetLogFileNames(source).Where(f => f.Suffix == suffix).Select(f => f.Path)).ToArray();
            if (paths.Any())
                Export(paths, filename);
        }

        public static void Import(string filename, bool clear = true, string source = "Import")
        {
            // The extension is stripped from source, so "Import.zip" and "Import" map to the same
            // folder. With clear set, that folder is deleted recursively before extraction.
            var folderName = GetSourcePath(Path.GetFileNameWithoutExtension(source));
            if (clear && Directory.Exists(folderName))
                Directory.Delete(folderName, true);

            using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var package = System.IO.Packaging.Package.Open(fileStream))
                package.ExtractFiles(folderName);
        }
    }
}
