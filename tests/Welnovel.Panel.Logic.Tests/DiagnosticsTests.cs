using System;
using System.IO;
using System.Threading;
using Welnovel.GlobalError.Storage;
using Welnovel.Panel.Common;
using Welnovel.Panel.Diagnostics;
using Welnovel.Panel.Diagnostics.Helpers;
using Xunit;

namespace Welnovel.Panel.Logic.Tests
{
    using GlobalError = Welnovel.Panel.Diagnostics.GlobalError;

    public class DiagnosticsTests
    {
        [Fact]
        public void ActiveCheckInErrorSetsItsBitOnThePanelBusAndResetClearsIt()
        {
            var bus = GlobalErrorsBuses.Instance.Get(2);
            // The bus is a shared instance, so its Panel word is put back in the finally block.
            var before = bus.Panel;
            // Channel 2's error file is deleted afterwards only when this test created it.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", "GlobalErrors", "errors_ch2.txt");
            var existed = File.Exists(file);
            var settings = new InstrumentSettings();
            settings["GlobalErrorChannel"] = "2";
            var globalError = new GlobalError(settings, null, () => null);
            try
            {
                // In the Panel with no instrument connected, the connection check reports once its grace time is over.
                globalError.DiagnosticParams.Add(new InstrumentConnectionParam { IsActive = true, Bit = Bit.Bit5, Time = 0 });
                // This check is inactive, so Bit6 must stay clear even though its grace time is
                // also 0.
                globalError.DiagnosticParams.Add(new InstrumentConnectionParam { IsActive = false, Bit = Bit.Bit6, Time = 0 });
                globalError.StartUpdate();
                var end = DateTime.Now.AddSeconds(10);
                while ((bus.Panel & (uint)Bit.Bit5) == 0 && DateTime.Now < end) Thread.Sleep(50);
                globalError.StopUpdate();

                Assert.Equal((uint)Bit.Bit5, bus.Panel & (uint)(Bit.Bit5 | Bit.Bit6));
                // The settings may be written after the bit is set. WaitForSettings polls up to 5
                // s and returns "" rather than null, so a timeout fails this assert instead of
                // throwing.
                Assert.Contains("InstrumentConnectionParam", settings["GlobalError"] ?? WaitForSettings(settings));

                globalError.Reset();
                Assert.Equal(0u, bus.Panel & (uint)(Bit.Bit5 | Bit.Bit6));
            }
            finally
            {
                globalError.Dispose();
                bus.Panel = before;
                if (!existed) File.Delete(file);
            }
        }

        private static string WaitForSettings(InstrumentSettings settings)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (settings["GlobalError"] == null && DateTime.Now < end) Thread.Sleep(50);
            return settings["GlobalError"] ?? "";
        }
    }
}
