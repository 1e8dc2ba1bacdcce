using System;
using System.IO;
using Microsoft.Win32;
using Welnovel.GLPLibrary;
using Xunit;

namespace Welnovel.Programs.Tests
{
    // GLPActivator's window (WPF) refuses a folder that overlaps the data folder and stores the chosen one under
    // HKLM Software\Welnovel\GLP, where every program reads it; the registry here is the test's own (RegistryFolder).
    public class GLPActivatorTests
    {
        [Fact]
        public void TheAuditFolderMayNotOverlapTheDataFolderAndIsStoredInTheGlpKey()
        {
            Assert.True(GLPCommon.IsIntersectPath(@"C:\Analytic 3\Audit", @"C:\Analytic 3"));
            Assert.True(GLPCommon.IsIntersectPath(@"C:\Analytic 3", @"C:\analytic 3\"));
            Assert.False(GLPCommon.IsIntersectPath(@"C:\Analytic 3 Audit", @"C:\Analytic 3"));

            var folder = Path.Combine(Path.GetTempPath(), "glp-" + Guid.NewGuid().ToString("N"));
            try
            {
                GLPCommon.RootFolder = folder;

                using (var key = Registry.LocalMachine.OpenSubKey(GLPCommon.RegKey))
                    Assert.Equal(folder, key.GetValue(GLPCommon.RegValue));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(GLPCommon.RegKey, false);
            }
        }
    }
}
