using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welnovel.Logger;
using Xunit;

namespace Welnovel.Base.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WrittenEntriesAreReadBackFromTheSourceLog()
        {
            // A unique source gives a folder under RootPath holding only this test's log, so the
            // folder can be deleted whole.
            var source = "Tests" + Guid.NewGuid().ToString("N");
            try
            {
                var writer = LogManager.GetLogWriter(source);
                writer.Info("started {0}", 42);
                writer.Error("failed {0}", "badly");
                ((IDisposable)writer).Dispose();

                // Read only after the writer is disposed, so both entries are in the file.
                var entries = LogManager.GetLastLogEntries(new[] { source }).ToList();

                Assert.Contains(entries, e => e.Level == LogLevel.Info && e.Text == "started 42");
                Assert.Contains(entries, e => e.Level == LogLevel.Error && e.Text == "failed badly");
            }
            finally
            {
                Directory.Delete(Path.Combine(LogManager.RootPath, source), true);
            }
        }

        [Fact]
        public void ReadingTheLogsReleasesTheirFiles()
        {
            var source = "Tests" + Guid.NewGuid().ToString("N");
            try
            {
                using (var writer = LogManager.GetLogWriter(source))
                    writer.Info("first");

                // A viewer that stops after the file's first line, and one that reads them all.
                Assert.Equal(2, LogManager.GetLastLogEntries(new[] { source }).Take(2).Count());
                Assert.Contains(LogManager.GetLastLogEntries(new[] { source }).ToList(), e => e.Text == "first");

                var file = Directory.GetFiles(Path.Combine(LogManager.RootPath, source)).Single();
                // FileShare.None fails if either reading above still holds the file open,
                // including the enumeration abandoned after Take(2).
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            finally
            {
                Directory.Delete(Path.Combine(LogManager.RootPath, source), true);
            }
        }

        [Fact]
        public void ExportedLogsAreInTheZip()
        {
            var source = "Tests" + Guid.NewGuid().ToString("N");
            var zip = Path.Combine(Path.GetTempPath(), source + ".zip");
            try
            {
                using (var writer = LogManager.GetLogWriter(source))
                    writer.Warn("exported {0}", 1);

                // The entries are exported into the zip under a name that contains the source.
                LogManager.Export(LogManager.GetLastLogEntries(new[] { source }), zip);

                using (var archive = ZipFile.OpenRead(zip))
                {
                    var entry = archive.Entries.Single(e => e.FullName.Contains(source));
                    using (var reader = new StreamReader(entry.Open()))
                        Assert.Contains("exported 1", reader.ReadToEnd());
                }
            }
            finally
            {
                File.Delete(zip);
                Directory.Delete(Path.Combine(LogManager.RootPath, source), true);
            }
        }
    }
}
