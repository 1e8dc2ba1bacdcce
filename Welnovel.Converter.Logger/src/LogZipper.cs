/*
 * Archives finished log files in the background: each *.log file in the log folder, except the one
 * currently being written, is packed into its own zip package beside it and then deleted. ZipLogs
 * only queues the work. AsyncZip holds a static lock, so overlapping runs go through the folder
 * one at a time. A failure on one file leaves that file in place and moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Threading;

namespace Welnovel.Converter.Logger
{
    public static class LogZipper
    {
        public static void ZipLogs()
        {
            ThreadPool.QueueUserWorkItem(AsyncZip);
        }

        static void AsyncZip(object state)
        {
            lock (Sync)
            {
                try
                {
                    string logfolder = EventsLogger.GetLogFolder();
                    if (!Directory.Exists(logfolder))
                    {
                        return;
                    }

                    // string.Equals compares ordinally and case-sensitively, so the current file
                    // is skipped only when its path matches exactly. While LogFileName is still
                    // null, every log file qualifies.
                    foreach (string file in Directory.EnumerateFiles(logfolder, "*.log")
                        .Where(f => !string.Equals(f, EventsLogger.LogFileName)))
                    {
                        try
                        {
                            AddFilesToArchive(new[] { file }, file + ".zip");
                            // The source is deleted only when archiving succeeded, because
                            // AddFilesToArchive passes its exceptions on.
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception exception)
                {
                    EventsLogger.Error("LogZipper", exception, "{7EA7918B-9E66-4685-89F1-39752AAA7CE8}");
                }
            }
        }

        private static readonly Object Sync = new Object();

        private static void AddFilesToArchive(IEnumerable<string> sourceFiles, string zipPath)
        {
            try
            {
                // An archive left by an earlier run is replaced rather than added to.
                if (File.Exists(zipPath))
                    File.Delete(zipPath);

                using (var fsOut = new FileStream(zipPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                {
                    using (Package packagedZip = Package.Open(fsOut, FileMode.Create))
                    {
                        AddFiles(packagedZip, sourceFiles);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static void AddFiles(this Package package, IEnumerable<string> files)
        {
            foreach (var sourceFile in files)
            {
                // Each source file becomes one part, named by its bare file name.
                using (var toStream = package.CreateStream(Path.GetFileName(sourceFile) ?? ""))
                {
                    // FileShare.ReadWrite lets the copy open a file that another process still
                    // holds open for writing.
                    using (var fromStream = new FileStream(sourceFile, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        fromStream.CopyTo(toStream);
                    }
                }
            }
        }

        /// <summary>
        /// The part URI is built from the file name, and the part is stored with an octet-stream
        /// content type and Normal compression unless a caller passes another option.
        /// </summary>
        private static Stream CreateStream(this Package package, string name,
            CompressionOption compression = CompressionOption.Normal)
        {
            var uri = PackUriHelper.CreatePartUri(new Uri(name, UriKind.Relative));
            PackagePart part = package.CreatePart(uri, "application/octet-stream", compression);
            return part == null ? null : part.GetStream();
        }
    }
}
