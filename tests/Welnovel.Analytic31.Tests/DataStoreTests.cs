using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    /// <summary>
    /// Each instance gets its own temp root under a fresh GUID, so parallel tests and leftovers of
    /// a failed run never share a project folder.
    /// </summary>
    public class DataStoreTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "a31store-" + Guid.NewGuid().ToString("N"));
        private readonly string _project;

        public DataStoreTests()
        {
            Engine.Init();
            // As the Analytic start does for /datapath: the data root points at a folder of the test.
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = _root;
            // The Project and Model helpers each keep their own TmpRoot; both are set so neither
            // side reads or writes outside the test folder.
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = _root;
            _project = Path.Combine(_root, "Projects", "Test");
        }

        [Fact]
        public void StoreSavesAChromatogramIntoTheProjectAndLoadsItBack()
        {
            var store = DataHub.CreateStore(FileDataUtils.GetProviderString(_project));
            var package = new ChromatogramPackage();
            package.Chromatogram.Name = "Проба 1";
            package.Chromatogram.Comment = "loop";
            // As the recorder marks a new chromatogram.
            package.Chromatogram.Provider = Consts.NeedToSave;

            // A failed save comes back in saved.Exception rather than as a throw, so that is
            // checked before the file.
            var saved = store.AddToProjectSync(package);

            Assert.Null(saved.Exception);
            // saved.Name is a provider string, not a path; this turns it into the file on disk.
            var fileName = FileDataUtils.GetFileNameFromProviderInfo(saved.Name);
            Assert.True(File.Exists(fileName));
            Assert.Equal(".chrx", Path.GetExtension(fileName));

            var loaded = store.DataProvider.Load(saved.Name, new DataProviderArgs(this));

            Assert.Null(loaded.Exception);
            Assert.Equal("Проба 1", loaded.ChromatogramPackage.Chromatogram.Name);
            Assert.Equal("loop", loaded.ChromatogramPackage.Chromatogram.Comment);
        }

        [Fact]
        public void PdaChannelsAreSavedBesideTheChromatogramAndComeBackWithTheFullLoad()
        {
            var store = DataHub.CreateStore(FileDataUtils.GetProviderString(_project));
            var package = new ChromatogramPackage();
            package.Chromatogram.Provider = Consts.NeedToSave;
            var saved = store.AddToProjectSync(package);
            // Six values at three points per scan make two scans. Waves 200 to 400 in three points
            // give 200, 300 and 400.
            var pda = new FixChannel3D { Name = "ДМД", Frequency = 2, StartScan = 200, EndScan = 400, CountPerScan = 3, Data = new List<float> { 1, 2, 3, 4, 5, 6 } };
            // The fixed wave is given as a double and comes back as the float 254.
            pda.SetFixChannels(new[] { 254.0 });

            // The channels are saved under the name the chromatogram got from AddToProjectSync, so
            // the chromatogram must be saved first.
            store.DataProvider.SavePDAChannels(saved.Name, new List<FixChannel3D> { pda });
            var loaded = store.DataProvider.Load(saved.Name, new DataProviderArgs(this));

            var channel = Assert.Single(loaded.Channels3D);
            Assert.Equal("ДМД", channel.Name);
            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, channel.Data);
            Assert.Equal(3, channel.CountPerScan);
            Assert.Equal(new float[] { 254 }, channel.FixChannels);
        }

        [Fact]
        public void PdaChannelAtAWaveOfTheScanTakesThatWavesPoints()
        {
            var pda = new FixChannel3D { Name = "ДМД", Frequency = 2, StartScan = 200, EndScan = 400, CountPerScan = 3, Data = new List<float> { 1, 2, 3, 4, 5, 6 } };

            // Wave 300 is the second point of each scan: 2 and 5. Wave 400 is the third: 3 and 6.
            Assert.Equal(new double[] { 2, 5 }, PDAWork.CreatePDAChannel(pda, 300, 0).Samples.Data);
            Assert.Equal(new double[] { 3, 6 }, PDAWork.CreatePDAChannel(pda, 400, 0).Samples.Data);
        }

        [Fact]
        public void PdaLibraryReplacesTheEntryOfTheGivenNameAndKeepsTheOthers()
        {
            var library = new DMDLibrary { Name = "Библиотека" };
            var peak = new Peak { Name = "Бензол", Points = new PeakPoints() };

            library.Append("Бензол", peak, new[] { 1.0, 2.0 }, new[] { 200.0, 400.0 });
            library.Append("Бензол 2", peak, new[] { 1.0, 2.0 }, new[] { 200.0, 400.0 });
            // The same name again replaces that entry in place, so the list keeps its order and
            // has no duplicate.
            library.Append("Бензол 2", peak, new[] { 2.0, 1.0 }, new[] { 200.0, 400.0 });

            Assert.Equal(new[] { "Бензол", "Бензол 2" }, library.DMDPeaks.Select(a => a.Name));
        }

        [Fact]
        public void PassportLoadReadsOnlyTheMainChromatogramFields()
        {
            var store = DataHub.CreateStore(FileDataUtils.GetProviderString(_project));
            var package = new ChromatogramPackage();
            package.Chromatogram.Name = "Паспорт";
            package.Chromatogram.Provider = Consts.NeedToSave;
            var saved = store.AddToProjectSync(package);

            // A passport load reads the main fields only, so MSD data stays null.
            var loaded = store.DataProvider.Load(saved.Name, new DataProviderArgsEx(this, LoadOptions.Passport));

            Assert.Null(loaded.Exception);
            Assert.Equal("Паспорт", loaded.ChromatogramPackage.Chromatogram.Name);
            Assert.Null(loaded.MSDData);
        }

        [Fact]
        public void AFavouriteMethodIsRemovedByTheNameTheFavouritesListGives()
        {
            var projectProvider = DataHub.CreateStore(FileDataUtils.GetProviderString(_project)).ProjectProvider;
            var method = projectProvider.CreateMethodDataProviderString("Метод");
            // The method file is written empty so that the method exists on disk before it goes
            // into favourites.
            File.WriteAllText(projectProvider.ConvertToNormal(method), "");
            projectProvider.AddToFavorites(method);
            var favourite = Assert.Single(projectProvider.FavoriteMethods);

            // Removal is given the entry the list returned, not the provider string the method was
            // added with.
            projectProvider.RemoveFromFavorites(favourite);

            Assert.Empty(projectProvider.FavoriteMethods);
        }

        public void Dispose()
        {
            // Some tests never create the root, hence the check.
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }
    }
}
