using System;
using System.IO;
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
            var source = "Tests" + Guid.NewGuid().ToString("N");
            try
            {
                var writer = LogManager.GetLogWriter(source);
                writer.Info("started {0}", 42);
                writer.Error("failed {0}", "badly");
                ((IDisposable)writer).Dispose();

                var entries = LogManager.GetLastLogEntries(new[] { source }).ToList();

                Assert.Contains(entries, e => e.Level == LogLevel.Info && e.Text == "started 42");
                Assert.Contains(entries, e => e.Level == LogLevel.Error && e.Text == "failed badly");
            }
            finally
            {
                Directory.Delete(Path.Combine(LogManager.RootPath, source), true);
            }
        }
    }
}
