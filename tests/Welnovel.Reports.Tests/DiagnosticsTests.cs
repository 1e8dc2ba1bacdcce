using System;
using System.Collections.ObjectModel;
using System.IO;
using Diagnostics.Process.Helpers;
using Diagnostics.Process.Model;
using Welnovel.Analytic.ModBus.ModBusParams.ComponentParam;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.GlobalError.Storage;
using Xunit;

namespace Welnovel.Reports.Tests
{
    public class DiagnosticsTests
    {
        /// <summary>
        /// The checks are serialized to Base64 under "Params" and the channel number goes under
        /// "Channel".
        /// </summary>
        private static Process Diagnostics(int channel, params DiagnosticParam[] checks)
        {
            var process = new Process("Diagnostics.Process.ID");
            process.Extras.Add(new Extra { Key = "Params", Value = new ObservableCollection<DiagnosticParam>(checks).SerializeToBase64String() });
            process.Extras.Add(new Extra { Key = "Channel", Value = channel });
            return process;
        }

        [Fact]
        public void FailedChecksSetTheirBitsInTheAnalyticErrorWordAndRejectTheRun()
        {
            const int channel = 2;
            // Changing the bus may create this file, so it is deleted afterwards only if it did
            // not exist before.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", "GlobalErrors", "errors_ch" + channel + ".txt");
            var existed = File.Exists(file);
            var bus = GlobalErrorsBuses.Instance.Get(channel);
            // The bus is shared per channel, so its word is saved here and restored for other
            // tests.
            var before = bus.Analytic;
            try
            {
                // Bit1 and Bit5 start set, so the run has to clear one bit and leave the other.
                bus.Analytic = (uint)(Bits.Bit5 | Bits.Bit1);
                var chromatogram = Runs.Chromatogram("Diag");
                var process = Diagnostics(channel,
                    // CH4's area 25 is above 10: fails, sets Bit2 and rejects the run.
                    new ComponentDiagnosticParam { ComponentId = "CH4", ValueCategory = ComponentParamValueCategory.Area, Min = 0, Max = 10, Bit = Bits.Bit2, RejectChromatogram = true },
                    // In range: its bit (Bit1, set before) is cleared.
                    new ComponentDiagnosticParam { ComponentId = "CH4", ValueCategory = ComponentParamValueCategory.Area, Min = 0, Max = 100, Bit = Bits.Bit1 });

                // Checks run only when connected to the panel, as the next test shows.
                Runs.Run(chromatogram, process, data => data.IsConnectedToPanel = true);

                Assert.True(chromatogram.IsReject);
                // Bit5 belongs to no check of this run and stays.
                Assert.Equal((uint)(Bits.Bit5 | Bits.Bit2), bus.Analytic);
            }
            finally
            {
                bus.Analytic = before;
                if (!existed) File.Delete(file);
            }
        }

        [Fact]
        public void NothingIsCheckedWhenNotConnectedToThePanel()
        {
            var chromatogram = Runs.Chromatogram("Offline");
            var process = Diagnostics(1, new ComponentDiagnosticParam { ComponentId = "CH4", ValueCategory = ComponentParamValueCategory.Area, Min = 0, Max = 10, RejectChromatogram = true });

            // IsConnectedToPanel is left unset, so the rejecting check is not applied.
            Runs.Run(chromatogram, process);

            Assert.False(chromatogram.IsReject);
        }
    }
}
