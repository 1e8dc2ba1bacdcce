using System;
using System.Collections.Generic;
using System.IO;
using Welnovel.Panel.Auditing;
using Xunit;
using Analytic3DataPath = Welnovel.Chromatogram.Project.Helpers.Analytic3DataPath;

namespace Welnovel.Panel.Tests
{
    public class AuditingTests
    {
        [Fact]
        public void InstrumentJournalStaysEmptyWhileGlpIsNotSetUp()
        {
            // A fresh folder set as TmpRoot keeps this test's files apart and lets the finally
            // block remove them.
            var root = Path.Combine(Path.GetTempPath(), "PanelAudit" + Guid.NewGuid().ToString("N"));
            Analytic3DataPath.TmpRoot = root;
            try
            {
                var errors = new List<Exception>();
                // Errors reported through the callback are collected, so the test can check that
                // none occurred.
                InstrumentAudit.InitInstrument("S1", errors.Add);

                InstrumentAudit.Added("Column {0} added", 1);

                Assert.Empty(errors);
                Assert.False(File.Exists(Path.Combine(root, "Panel", "Instruments", "S1.txt")));
                // The text is formatted before the journal is asked, so a bad format reaches the
                // caller.
                Assert.Throws<FormatException>(() => InstrumentAudit.Changed("{1}", 1));
            }
            finally
            {
                // TmpRoot is static, so it is reset for later tests.
                Analytic3DataPath.TmpRoot = null;
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
    }
}
