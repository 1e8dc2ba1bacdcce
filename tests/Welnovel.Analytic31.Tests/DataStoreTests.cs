using System;
using System.IO;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class DataStoreTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "a31store-" + Guid.NewGuid().ToString("N"));
        private readonly string _project;

        public DataStoreTests()
        {
            // As the Analytic start does for /datapath: the data root points at a folder of the test.
            Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath.TmpRoot = _root;
            Welnovel.Chromatogram.Model.Helpers.Analytic3DataPath.TmpRoot = _root;
            _project = Path.Combine(_root, "Projects", "Test");
            // As the Analytic start does: files are locked through the named mutex generator.
            if (Utils.FileMutexDelegate == null)
            {
                Utils.FileMutexDelegate = MutexGenerator.Instance.Generate;
            }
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

            var saved = store.AddToProjectSync(package);

            Assert.Null(saved.Exception);
            var fileName = FileDataUtils.GetFileNameFromProviderInfo(saved.Name);
            Assert.True(File.Exists(fileName));
            Assert.Equal(".chrx", Path.GetExtension(fileName));

            var loaded = store.DataProvider.Load(saved.Name, new DataProviderArgs(this));

            Assert.Null(loaded.Exception);
            Assert.Equal("Проба 1", loaded.ChromatogramPackage.Chromatogram.Name);
            Assert.Equal("loop", loaded.ChromatogramPackage.Chromatogram.Comment);
        }

        [Fact]
        public void PassportLoadReadsOnlyTheMainChromatogramFields()
        {
            var store = DataHub.CreateStore(FileDataUtils.GetProviderString(_project));
            var package = new ChromatogramPackage();
            package.Chromatogram.Name = "Паспорт";
            package.Chromatogram.Provider = Consts.NeedToSave;
            var saved = store.AddToProjectSync(package);

            var loaded = store.DataProvider.Load(saved.Name, new DataProviderArgsEx(this, LoadOptions.Passport));

            Assert.Null(loaded.Exception);
            Assert.Equal("Паспорт", loaded.ChromatogramPackage.Chromatogram.Name);
            Assert.Null(loaded.MSDData);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }
    }
}
