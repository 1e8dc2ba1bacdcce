using System;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.NIST.Classes;
using Xunit;

namespace Welnovel.Analytic31.Tests
{
    public class NistSearchTests : IDisposable
    {
        /// <summary>
        /// A per-instance root under a fresh GUID keeps the library files of parallel runs apart.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "a31nist-" + Guid.NewGuid().ToString("N"));

        public NistSearchTests()
        {
            // The folder name is what comes back as a hit's Library.
            var mainlib = Path.Combine(_root, "mainlib");
            Directory.CreateDirectory(mainlib);
            // Two MSP entries separated by a blank line. Peaks are "mass intensity" pairs split by
            // ';'.
            File.WriteAllText(Path.Combine(mainlib, "mainlib.msp"),
                "Name: Benzene\nFormula: C6H6\nMW: 78\nCAS#: 71-43-2\nNum Peaks: 4\n50 190; 51 180; 77 140; 78 999\n\n" +
                "Name: Toluene\nFormula: C7H8\nMW: 92\nCAS#: 108-88-3\nNum Peaks: 4\n65 90; 91 999; 92 620; 39 60\n\n");
        }

        [Fact]
        public void LibrarySearchFindsTheMeasuredCompoundFirst()
        {
            var nist = new NISTDataBase(new NistLibrarySettings { Path = _root });
            Assert.True(nist.InitEx());
            Assert.True(nist.SetupSearch());

            // The masses 65, 91 and 92 are all Toluene peaks, and Benzene has none of them.
            var result = nist.Find(new uint[] { 65, 91, 92 }, new uint[] { 80, 1000, 600 });

            Assert.True(result.IsSucceded);
            var best = result.Components.First();
            Assert.Equal("Toluene", best.Name.Name);
            Assert.Equal("mainlib", best.Library);
            // The CAS number 108-88-3 comes back as the number 108883.
            Assert.Equal(108883, nist.GetAdvancedInfo(best).CasNo);
        }

        [Fact]
        public void MatchRestrictionDropsWeakHits()
        {
            var settings = new NistLibrarySettings { Path = _root };
            settings.Match.IsOn = true;
            // With a minimum match of 900, Benzene, which shares no masses with the query, is
            // dropped.
            settings.Match.Value = 900;
            var nist = new NISTDataBase(settings);
            nist.InitEx();
            nist.SetupSearch();

            var result = nist.Find(new uint[] { 65, 91, 92 }, new uint[] { 80, 1000, 600 });

            Assert.Equal(new[] { "Toluene" }, result.Components.Select(a => a.Name.Name).ToArray());
        }

        [Fact]
        public void HybridSearchAfterASpectrumWithNoMatchStillFindsTheCompound()
        {
            var nist = new NISTDataBase(new NistLibrarySettings { Path = _root, SearchType = NISTSearchType.Hybrid });
            nist.InitEx();
            nist.SetupSearch();

            // Nothing in the library has these masses, so the molecular-mass estimate fails.
            Assert.False(nist.Find(new uint[] { 200, 201 }, new uint[] { 1000, 500 }).IsSucceded);

            var result = nist.Find(new uint[] { 65, 91, 92 }, new uint[] { 80, 1000, 600 });

            Assert.True(result.IsSucceded);
            Assert.Equal("Toluene", result.Components.First().Name.Name);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }
    }
}
