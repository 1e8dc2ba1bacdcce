using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Xunit;

namespace Welnovel.Report.Tests
{
    public class ReferenceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own root and no two tests
        /// share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "WelnovelReferenceTests_" + Guid.NewGuid().ToString("N"));

        public ReferenceTests()
        {
            // TmpRoot is static, and Dispose resets it.
            Analytic3DataPath.TmpRoot = _root;
        }

        public void Dispose()
        {
            Analytic3DataPath.TmpRoot = null;
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void BasicAndUserReferencesLoadAndAnswerLookups()
        {
            var basic = ReferencePackage.Basic;
            // Component keys ignore case, as "co2" shows.
            Assert.Equal(44.010, basic.Components["co2"].MolarMass);
            Assert.True(basic.Components.IsSynonyms("CH4", "Метан"));

            // A user reference is written as a .refx package in the references folder and read back.
            var manager = new ReferenceManager("User");
            var package = new ReferencePackage();
            var component = new Component { Formula = "N2", BoilingTemperature = -195.8 };
            component.Names.Add("Азот");
            component.Temperatures2CompressFactors.Add(new Temperature2CompressFactor { Temperature = 20, CompressFactor = 0.9997 });
            package.Components.Add(component);
            package.GetTable("Density").ColNames = new TabRow(new[] { "T", "rho" });
            manager.SerializeReference("Gases", package);

            Assert.Contains("Gases", manager.ReferenceNames);
            var loaded = manager.GetReference("Gases");
            // The lower-case form of "Азот" finds the component, so lookups by name ignore case
            // too.
            var nitrogen = loaded.Components["азот"];
            Assert.Equal(-195.8, nitrogen.BoilingTemperature);
            Assert.Equal(0.9997, nitrogen.Temperatures2CompressFactors[0].CompressFactor);
            Assert.Contains("Density", loaded.TableNames);
        }

        [Fact]
        public void StudentAndFisherComeFromTablesAndInterpolate()
        {
            // Exact table rows are returned as they are.
            Assert.Equal(2.228, Statistics.Student(10, 95));
            // 35 degrees of freedom lies halfway between the rows 30 and 40.
            Assert.Equal((2.042 + 2.021) / 2, Statistics.Student(35, 95), 6);
            // A confidence level with no table column gives NaN instead of throwing.
            Assert.True(double.IsNaN(Statistics.Student(10, 97)));
            Assert.Equal(21.04, Statistics.Fisher(10, 1, 99.9));
        }

        [Fact]
        public void MissingReferenceGivesEmptyPackageAndDuplicatesAreReported()
        {
            // An unknown name gives an empty package, not null and not an exception.
            Assert.Empty(new ReferenceManager().GetReference("Nothing").Components);

            var components = ReferencePackage.Basic.Components;
            // Literal repeats win; otherwise names of one component count as duplicates.
            Assert.Equal(new[] { "O2" }, components.Duplicates(new[] { "O2", "N2", "O2" }));
            // Both names of the one component are reported, while N2 is not.
            Assert.Equal(new[] { "CH4", "Метан" }, components.Duplicates(new[] { "CH4", "N2", "Метан" }));
        }

        [Fact]
        public void ComponentNamesWorkOutsideTheRussianCulture()
        {
            // Culture is set per thread, and restoring it in finally keeps later tests on this
            // thread unaffected.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var nitrogen = new Component { Name = "Nitrogen" };
                Assert.Equal("Nitrogen", nitrogen.Name);
                Assert.True(nitrogen.IsValid);

                var components = new Components { new Component { Names = { "Argon" } } };
                // Two names that match no component are no duplicates of each other.
                Assert.Empty(components.Duplicates(new[] { "Xenon", "Krypton" }));
                // The comparer ignores case, so both spellings hash alike.
                Assert.Equal(components.ComponentNamesEqualityComparer.GetHashCode("ARGON"),
                    components.ComponentNamesEqualityComparer.GetHashCode("argon"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ClearingAWrappedListClearsTheListItself()
        {
            // The wrapper works on the list it is given, so Clear and Add change columns itself.
            var columns = new List<string> { "T", "rho" };
            var wrapper = new BindingCollectionWrapper<string>(columns);

            wrapper.Clear();
            wrapper.Add(new BindingItemWrapper<string> { Value = "P" });

            Assert.Equal(new[] { "P" }, columns);
            Assert.Equal("P", wrapper[0].Value);
        }

        [Fact]
        public void ChangeTrackerWalksAGraphWithBackReferencesOnce()
        {
            // A parent list holds two children, and each child holds its parent again.
            var parent = new ObservableCollection<object>();
            var first = new ObservableCollection<object> { parent };
            parent.Add(first);
            parent.Add(new ObservableCollection<object> { parent });

            // The walk runs on a task with a timeout, so a walk that loops on the back references
            // fails the test instead of hanging it.
            var walk = Task.Run(() => new ChangeTracker(parent));
            Assert.True(walk.Wait(TimeSpan.FromSeconds(10)));
            // A change made after construction, even in a nested list, marks the tracker dirty.
            first.Add("child");
            Assert.True(walk.Result.IsDirty);
        }
    }
}
