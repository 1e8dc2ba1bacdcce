using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welnovel.Logger;
using Welnovel.LogViewer.Helpers;
using Welnovel.LogViewer.ViewModels;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // The LogViewer window binds its lists and buttons to MainWindowViewModel; Export hands the chosen file (a WPF
    // dialog) to LogManager.Export as the command does. Import is not run here: Mono's PackUriHelper.CreatePartUri
    // leaves the space of a log file name ("yyyy-MM-dd HH-mm-ss") unescaped, so Mono finds no part to extract.
    public class LogViewerTests
    {
        [Fact]
        public void TheViewerShowsFiltersAndExportsTheLogsOfASource()
        {
            var source = "LogViewer" + Guid.NewGuid().ToString("N");
            var zip = Path.Combine(Path.GetTempPath(), source + ".zip");
            try
            {
                using (var writer = LogManager.GetLogWriter(source))
                {
                    writer.Info("pump started");
                    writer.Error("pump failed");
                }

                var viewModel = new MainWindowViewModel();
                viewModel.LogSourceNames.Single(name => name.Object == source).IsSelected = true;
                viewModel.RefreshLast.Execute(null);
                Assert.Contains(viewModel.LogEntries, entry => entry.Text == "pump started");
                Assert.Contains(viewModel.LogEntries, entry => entry.Text == "pump failed");

                // The interval is PrevDays days up to the end of ToDate, today by default.
                viewModel.RefreshInterval.Execute(null);
                Assert.Contains(viewModel.LogEntries, entry => entry.Text == "pump started");
                viewModel.Settings.SearchQuery = "failed";
                viewModel.Search.Execute(null);
                Assert.Equal("pump failed", viewModel.SelectedLogEntry.Text);

                viewModel.Settings.FilterShowQuery = "FAILED";
                viewModel.Filter.Execute(null);
                Assert.Equal("pump failed", viewModel.LogEntries.Single().Text);

                LogManager.Export(viewModel.Pagination.AllItems, zip);
                using (var archive = ZipFile.OpenRead(zip))
                    Assert.Contains(archive.Entries, entry => entry.FullName.StartsWith(source + "/"));
            }
            finally
            {
                File.Delete(zip);
                Directory.Delete(Path.Combine(LogManager.RootPath, source), true);
            }
        }

        [Fact]
        public void APageReadTwiceShowsTheSameItemsAndTheNextPageFollowsIt()
        {
            var pagination = new Pagination<int>(10) { AllItems = Enumerable.Range(0, 25) };
            Assert.Equal(Enumerable.Range(0, 10), pagination.PageItems.ToArray());
            Assert.Equal(Enumerable.Range(0, 10), pagination.PageItems.ToArray());

            pagination.GoToNextPage.Execute(null);
            Assert.Equal(Enumerable.Range(10, 10), pagination.PageItems.ToArray());
        }
    }
}
