/*
 * Packs chromatogram files into a .zchrx package for mailing, and unpacks such packages into a
 * folder. For every file it packs, the content goes in as a part named after the file. When the
 * file also has a named properties stream, that stream goes in as a part with ".stream" appended.
 * Unpacking writes the content files first and then restores each ".stream" part to its file's
 * properties stream, skipping any part that would land outside the target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Chromatogram.Manager.Helpers;
using System.IO.Packaging;
using System.Linq;
using Welnovel.Converter.Common.Properties;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Converter.Common.Utils;

namespace Welnovel.Converter.Common.Helpers
{
    public static class MailHelper
    {
        private const int PropertiesVersion = 0;
        /// <summary>
        /// Gives ":properties0". Appended to a file name, this colon suffix addresses a named
        /// stream of that file on NTFS.
        /// </summary>
        private static readonly string PropertiesStream = ":properties" + PropertiesVersion;
        public const string PackageExtension = ".zchrx";
        private const string StreamExtension = ".stream";
        private const string MsdxExtension = ".msdx";

        private static Stream GetFileStream(string fileName)
        {
            FileStream fileStream;
            // A missing stream yields a null result rather than an exception, so files without
            // properties are packed without a ".stream" part.
            Ntfs.TryCreateFileStream(fileName + PropertiesStream, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, out fileStream);
            if (fileStream == null) return null;
            fileStream.Position = 0;
            return fileStream;
        }

        public static void Send(IEnumerable<string> chromatograms,string recipient, string archiveName = null)
        {
            try
            {
                var wrapper = new MapiWrapper();
                wrapper.AddRecip(recipient, recipient, false);
                // With no name given, the current time is used, such as "2020-01-31
                // 14-05-09.zchrx"; otherwise the extension is appended to the given name.
                archiveName = string.IsNullOrEmpty(archiveName) ? string.Format("{0:yyyy-MM-dd HH-mm-ss}{1}", DateTime.Now, PackageExtension) : string.Format("{0}{1}", archiveName, PackageExtension);
                var zipPath = Path.Combine(Path.GetTempPath(), archiveName);
                AddFilesToArchive(chromatograms, zipPath);
                wrapper.Attach(zipPath);
                wrapper.Send(Resources.DialogSend_ChromatogramForChack, String.Empty, true);
                // The temporary archive is deleted only after sending returns.
                File.Delete(zipPath);
            }
            catch
            {
            }
        }

        public static void AddFilesToArchive(IEnumerable<string> sourceFiles, string zipPath)
        {
            try
            {
                var files = sourceFiles.GetAllfiles();

                // An existing archive at the path is deleted first, and the file is then created
                // anew.
                if (File.Exists(zipPath))
                    File.Delete(zipPath);

                using (var fsOut = new FileStream(zipPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    using (var zipPackage = Package.Open(fsOut, FileMode.Create))
                    {
                        AddFiles(zipPackage, files);
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Expands each existing path to every file in its folder sharing its base name. For
        /// example, "C:\d\run1.chr" gives run1.chr, run1.msdx and others. Paths that do not exist
        /// are dropped.
        /// </summary>
        private static IEnumerable<string> GetAllfiles(this IEnumerable<string> sourceFiles)
        {
            var chromatograms = sourceFiles
                .ToArray()
                .Where(File.Exists)
                .Select(ch => new {Dir = Path.GetDirectoryName(ch), Name = Path.GetFileNameWithoutExtension(ch)});
            var files = new List<string>();
            // The Contains check works because SelectMany is evaluated lazily while the list
            // grows, so a file reached through two inputs with the same base name is added once.
            foreach (var file in chromatograms.SelectMany(chromatogram => Directory.GetFiles(chromatogram.Dir, string.Format("{0}.*", chromatogram.Name)).Where(chm=>!files.Contains(chm))))
            {
                files.Add(file);
            }
            return files;
        }

        private static void AddFiles(this Package package, IEnumerable<string> files)
        {
            foreach (var file in files)
            {
                // Empty properties streams are not packed.
                using (var streamFile = GetFileStream(file))
                    if (streamFile != null && streamFile.Length > 0)
                        using (var stream = package.CreateStream(Path.GetFileName(file) + StreamExtension))
                            streamFile.CopyTo(stream);

                // Part names are bare file names, so two inputs in different folders with the same
                // name would give the same part URI.
                using (var stream = package.CreateStream(Path.GetFileName(file) ?? ""))
                using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    fileStream.CopyTo(stream);
            }
        }

        private static Stream CreateStream(this Package package, string name, CompressionOption compression = CompressionOption.Normal, string contentType=null)
        {
            // CreatePartUri escapes the name, so "my run.chr" becomes "/my%20run.chr";
            // GetStreamNames reverses this when extracting.
            var uri = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
            var packagePart = package.CreatePart(uri, "application/octet-stream", compression);
            return packagePart == null ? null : packagePart.GetStream();
        }

        /// <summary>
        /// Each input that cannot be opened as a package is copied unchanged into the folder,
        /// overwriting any file of the same name.
        /// </summary>
        public static void ExtractFiles(IEnumerable<string> files, string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                foreach (var file in files)
                {
                    try
                    {
                        using (var fileStream = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                            ExtractFiles(Package.Open(fileStream, FileMode.Open), folder);
                    }
                    catch(Exception)
                    {
                        File.Copy(file, Path.Combine(folder, Path.GetFileName(file) ?? ""), true);
                    }
                }
            }
            catch(Exception)
            {
                
            }
        }

        private static void ExtractFiles(this Package package, string path)
        {
            // Part names come back unescaped and without the leading slash, which gives relative
            // paths for Path.Combine.
            var streamNames = package.GetStreamNames();
            var groupByExtension = streamNames.GroupBy(Path.GetExtension);
            var toExtracts = new List<string>();
            foreach (var group in groupByExtension)
            {
                // Non-stream parts are inserted at the front and ".stream" parts appended, so the
                // loop below writes every content file before any properties stream.
                if (string.Equals(group.Key, StreamExtension, StringComparison.InvariantCultureIgnoreCase))
                    toExtracts.AddRange(group);
                else
                    foreach (var streamName in group)
                        toExtracts.Insert(0, streamName);
            }

            foreach (var streamName in toExtracts)
            {
                var finishFile = Path.Combine(path, streamName);
                var isPropertiesStream = string.Equals(Path.GetExtension(streamName), StreamExtension);
                // For "run1.chr.stream" the target becomes "run1.chr", and its properties stream
                // is written there.
                var targetFile = isPropertiesStream ? finishFile.Replace(StreamExtension, "") : finishFile;
                // Parts whose names resolve outside the folder, such as "..\x.chr", are skipped.
                if (!IsInsideFolder(path, targetFile))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(targetFile) ?? string.Empty);
                if(isPropertiesStream)
                {
                    using (var fileStream = Ntfs.CreateFileStream(targetFile + PropertiesStream, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    using (var stream = package.GetStream(streamName))
                        stream.CopyTo(fileStream);
                }
                else
                {
                    using (var fileStream = new FileStream(finishFile, FileMode.Create, FileAccess.Write, FileShare.Read))
                    using (var stream = package.GetStream(streamName))
                        stream.CopyTo(fileStream);
                }
            }
        }

        private static bool IsInsideFolder(string folder, string filePath)
        {
            // The trailing separator keeps a sibling such as "C:\output\a" from matching root
            // "C:\out". The comparison ignores case.
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static IEnumerable<string> GetStreamNames(this Package package)
        {
            return package.GetParts().Select(part => Uri.UnescapeDataString(part.Uri.OriginalString).TrimStart('/'));
        }

        private static Stream GetStream(this Package package, string name)
        {
            var uri = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
            return package.GetPart(uri).GetStream();
        }
    }

}
