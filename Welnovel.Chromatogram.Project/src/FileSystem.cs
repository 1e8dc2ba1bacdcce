/*
 * Static helpers for stepping through sibling files by name, creating hidden folders, and keeping
 * numbered read-only copies of a file. Backups sit in a hidden .backup folder next to the file, in
 * a subfolder named after it, as eight-digit files. BackupFile uses Backups to pick the next
 * number, and RestoreFile copies one back over the original.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Chromatogram.Project
{
    public static class FileSystem
    {
        /// <summary>
        /// Steps among files in the same directory as path that match searchPattern, comparing
        /// names without their extension. Example: with a.cdf, b.cdf and c.cdf and path b.cdf, Next
        /// gives c.cdf, Prior a.cdf, First a.cdf and Last c.cdf. Returns null when path has no
        /// directory or nothing qualifies.
        /// </summary>
        public static string NavigateFile(string path, string searchPattern, NavigateTo navigateTo)
        {
            var dir = System.IO.Path.GetDirectoryName(path);
            if (string.IsNullOrEmpty(dir))
                return null;
            var file = System.IO.Path.GetFileNameWithoutExtension(path);
            var files = Directory.EnumerateFiles(dir, searchPattern, SearchOption.TopDirectoryOnly).AsParallel();
            var f = default(string);
            switch (navigateTo)
            {
                case NavigateTo.First:
                    f = files.Select(fl => new {file = fl, f = System.IO.Path.GetFileNameWithoutExtension(fl)}).OrderBy(a => a.f).Select(a => a.file).FirstOrDefault();
                    break;
                case NavigateTo.Prior:
                    // The comparison is ordinal and strict, so a file with the same stem as path
                    // is never returned; Prior and Next need a non-empty current name.
                    if (!string.IsNullOrEmpty(file))
                        f = files.Select(fl => new { file = fl, f = System.IO.Path.GetFileNameWithoutExtension(fl) })
                            .Where(a => string.Compare(a.f, file, System.StringComparison.Ordinal) < 0)
                            .OrderByDescending(a => a.f).Select(a => a.file).FirstOrDefault();
                    break;
                case NavigateTo.Next:
                    if (!string.IsNullOrEmpty(file))
                        f = files.Select(fl => new { file = fl, f = System.IO.Path.GetFileNameWithoutExtension(fl) })
                            .Where(a => string.Compare(a.f, file, System.StringComparison.Ordinal) > 0)
                            .OrderBy(a => a.f).Select(a => a.file).FirstOrDefault();
                    break;
                case NavigateTo.Last:
                    f = files.Select(fl => new { file = fl, f = System.IO.Path.GetFileNameWithoutExtension(fl) }).OrderByDescending(a => a.f).Select(a => a.file).FirstOrDefault();
                    break;
            }
            return f;
        }

        /// <summary>
        /// An existing directory is left as it is. Refresh reloads the attributes after Create, so
        /// the Hidden flag is added to the current ones.
        /// </summary>
        public static void CreateHiddenDirectory(string path)
        {
            var di = new DirectoryInfo(path);
            if (di.Exists) return;
            di.Create();
            di.Refresh();
            di.Attributes |= FileAttributes.Hidden;
        }

        private const string BackupDirectory = ".backup";
        /// <summary>
        /// Backup copies of dir\run.cdf live in dir\.backup\run.cdf. Only names of exactly eight
        /// characters that parse as an int count, and the fixed-width zero padding makes the string
        /// sort match numeric order.
        /// </summary>
        public static ParallelQuery<string> Backups(string path)
        {
            int backupNumber;
            var fInfo = new FileInfo(path);
            var dirName = System.IO.Path.Combine(fInfo.DirectoryName ?? string.Empty, BackupDirectory, fInfo.Name);
            return Directory.Exists(dirName) ?
                Directory.EnumerateFiles(dirName, "????????", SearchOption.TopDirectoryOnly).Select(file => new { file, f = System.IO.Path.GetFileName(file) })
                    .Where(a => a.f.Length == 8).Where(a => int.TryParse(a.f, out backupNumber)).Select(a => a.file)
                    .AsParallel().OrderBy(f => f) :
                Enumerable.Empty<string>().AsParallel();
        }

        public static string BackupFile(string path)
        {
            var fInfo = new FileInfo(path); if (!fInfo.Exists) return null;
            var dirName = System.IO.Path.Combine(fInfo.DirectoryName ?? string.Empty, BackupDirectory);
            CreateHiddenDirectory(dirName);
            dirName = System.IO.Path.Combine(dirName, fInfo.Name); Directory.CreateDirectory(dirName);

            // The highest existing number plus one names the copy, or 00000000 for the first one.
            // Example: a last backup of 00000007 gives 00000008.
            var nextName = System.IO.Path.GetFileName(Backups(path).LastOrDefault());
            int n; nextName = !int.TryParse(nextName, out n) ? "00000000" : (++n).ToString("00000000");
            fInfo = fInfo.CopyTo(System.IO.Path.Combine(dirName, nextName));
            // The copy is made read-only and its full path returned.
            fInfo.Attributes |= FileAttributes.ReadOnly; return fInfo.FullName;
        }

        /// <summary>
        /// Expects a path like dir\.backup\run.cdf\00000003 and restores it to dir\run.cdf. Returns
        /// null if the path is not two levels under a .backup folder.
        /// </summary>
        public static string RestoreFile(string path)
        {
            var fInfo = new FileInfo(path); if (!fInfo.Exists) return null;
            var dirName = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(path));
            if (System.IO.Path.GetFileName(dirName) != BackupDirectory) return null;
            dirName = System.IO.Path.GetDirectoryName(dirName); if (string.IsNullOrEmpty(dirName)) return null;

            var nextName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(path));
            if (string.IsNullOrEmpty(nextName)) return null;
            nextName = System.IO.Path.Combine(dirName, nextName);
            // The current file is deleted first because CopyTo without overwrite fails on an
            // existing target; the read-only flag copied from the backup is then cleared.
            File.Delete(nextName);
            fInfo = fInfo.CopyTo(nextName);
            fInfo.Attributes &= ~FileAttributes.ReadOnly;
            return fInfo.FullName;
        }
    }
}
