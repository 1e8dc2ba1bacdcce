using System.IO;
using Microsoft.Win32;
using Welnovel.Analytic31.CommonClasses;
using Xunit;

namespace Welnovel.Analytic31.Gui.Tests
{
    /// <summary>
    /// What Analytic 3.1's start (MainWindow.OnInitialized) does for "/r": registers the program
    /// and its console beside it in HKLM\Software\Welnovel, where the Panel looks for them.
    /// </summary>
    public class StartTests
    {
        private const string Key = @"Software\Welnovel\Analytic31";
        private const string ConsoleKey = @"Software\Welnovel\Analytic31Console";

        [Fact]
        public void RegisterWritesTheProgramAndConsolePathsBesideTheRunningExe()
        {
            var existed = Registry.LocalMachine.OpenSubKey(Key) != null || Registry.LocalMachine.OpenSubKey(ConsoleKey) != null;
            try
            {
                Utils.RegisterAnalytic31();

                var folder = Path.GetDirectoryName(CommandLine.ExeName);
                Assert.Equal(Path.Combine(folder, "Analytic31.exe"), Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + Key, "Path", null));
                Assert.Equal(Path.Combine(folder, "Analytic31Console.exe"), Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + ConsoleKey, "Path", null));
                // A second registration finds the same paths and changes nothing.
                Assert.False(Utils.RegisterAnalytic31());
            }
            finally
            {
                if (!existed)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(Key, false);
                    Registry.LocalMachine.DeleteSubKeyTree(ConsoleKey, false);
                }
            }
        }
    }
}
