using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Device;
using Welnovel.Panel.Common;
using Welnovel.Pm3.Device;
using Xunit;
using ModeType = Welnovel.Panel.Common.ModeType;

namespace Welnovel.Panel.Logic.Tests
{
    [Collection("ProfileManager")]
    public class MsdMethodTests
    {
        private readonly ConnectedProfile _connected;

        public MsdMethodTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void ProfilesMethodWithTheCalibrationGasOnScansItsLinesAndWithItOffScansAir()
        {
            // MSD data goes under the test folder. It is reset to null in finally.
            Welnovel.Msd.Communication.Helpers.Analytic3DataPath.TmpRoot = _connected.Folder;
            using (var pm3 = new Pm3Device())
            using (var msd = new MsdDevice())
            {
                // Port 0 lets the system pick a free port; msd.Port is read back below.
                msd.Start(IPAddress.Loopback, 0, false);
                var profile = new Welnovel.Panel.Profile.Profile { Name = "Msd" + Guid.NewGuid().ToString("N"), Id = "PM3" };
                profile.Sessions.Items.Add(new Session.Session());
                var connection = Pm3.Start(pm3);
                profile.Connection.Address = profile.Connection.MsdAddress = connection.Address;
                profile.Connection.Port = connection.Port;
                profile.Connection.MsdPort = msd.Port;
                profile.Connection.IsMsdOn = true;
                var instrument = profile.Instrument;
                var gc = (IMultipleStartInstrument)instrument;
                try
                {
                    instrument.Connect(profile.Connection.Serialize());
                    var processor = ((IMsdSupport)instrument).MsdProcessor;
                    Pm3.WaitFor(() => instrument.IsAllParamsLoaded && processor.IsConnected, "PM3 and MSD connected", 30000);
                    var device = (Welnovel.Msd.Communication.Msd)processor.Msd;
                    device.Tunes.Save(new Tune());
                    // The methods as the Panel saves them: the instrument's mode with the MSD settings of its A4MSD editor.
                    Func<int, string> method = calibrationGas =>
                    {
                        var settings = MSDSettingsHelper.DefaultSettings();
                        settings.CalibrationGasType = calibrationGas;
                        settings.ClassicMode.Segments[0].IsCatodeOn = true;
                        settings.ClassicMode.Segments[0].Scans = new[]
                        {
                            new SetupScan { Type = ScanType.Range, PolarityType = PolarityType.Positive, ElementaryScans = new[] { new ElementaryScan { Mass = 15, MassOrSimWidth = 100, ScanLength = 0.25 } } }
                        };
                        using (var mode = new MemoryStream())
                        {
                            MSDSettingsUtils.SaveToBinStream(settings, mode);
                            // The mode is set on the processor before GetModeXml, so the returned
                            // XML carries these MSD settings.
                            processor.Mode = Convert.ToBase64String(mode.ToArray());
                        }
                        return instrument.GetModeXml(ModeType.Method);
                    };
                    // Both method XMLs are built before any run, so each run depends only on its
                    // own XML.
                    var withGas = method(CalibrationGasType.BigFlow);
                    var withoutGas = method(CalibrationGasType.Off);
                    var strongest = new List<double>();
                    // Each scan records the rounded mass of its strongest centroid; null scans are
                    // skipped. The list is shared with the test thread, hence the lock.
                    device.ScanBuilded += scan =>
                    {
                        if (scan != null)
                            lock (strongest) strongest.Add(Math.Round(scan.Centroids.OrderByDescending(centroid => centroid.Value).First().Mass));
                    };
                    Func<string, double[]> run = xml =>
                    {
                        instrument.SetModeXml(ModeType.Method, xml);
                        gc.RunMethod(0);
                        // The method must reach the MSD within 15 s before the start.
                        Assert.True(processor.MethodTransferred.WaitOne(15000), "MSD method sent");
                        gc.Start(1);
                        Pm3.WaitFor(() => instrument.IsOnAnalysis(1), "run started");
                        // Cleared after the start, so only scans of this run are counted.
                        lock (strongest) strongest.Clear();
                        // The chromatograph's start contact to the MSD, played here: the stand-ins are not wired.
                        device.Connection.StartAnalysis();
                        Pm3.WaitFor(() => processor.MsdScanCount >= 3, "scans recorded");
                        gc.Stop(1);
                        // The stop sends the method again (as the Panel readies the next run); the next one waits for it.
                        Pm3.WaitFor(() => !instrument.IsOnAnalysis(1) && processor.MethodTransferred.WaitOne(0), "run stopped");
                        lock (strongest) return strongest.ToArray();
                    };

                    // Every scan of the run has the same strongest mass, so Distinct leaves one
                    // value.
                    Assert.Equal(new[] { 69.0 }, run(withGas).Distinct());
                    // the gas goes with the method that asked for it
                    Assert.Equal(new[] { 28.0 }, run(withoutGas).Distinct());
                }
                finally
                {
                    // The analysis processors are disposed before the instrument disconnects.
                    profile.AnalysisProcessorManager?.Dispose();
                    instrument.Disconnect();
                    Welnovel.Msd.Communication.Helpers.Analytic3DataPath.TmpRoot = null;
                }
            }
        }

        [Fact]
        public void MsdLostWhileTheChromatographStaysConnectedIsReported()
        {
            using (var pm3 = new Pm3Device())
            using (var msd = new MsdDevice())
            {
                msd.Start(IPAddress.Loopback, 0, false);
                var profile = new Welnovel.Panel.Profile.Profile { Name = "Msd" + Guid.NewGuid().ToString("N"), Id = "PM3" };
                var connection = Pm3.Start(pm3);
                profile.Connection.Address = profile.Connection.MsdAddress = connection.Address;
                profile.Connection.Port = connection.Port;
                profile.Connection.MsdPort = msd.Port;
                profile.Connection.IsMsdOn = true;
                var instrument = profile.Instrument;
                // Counts loss reports; the test expects exactly one.
                var lost = 0;
                ((IMsdSupport)instrument).MsdDisconnected += support => lost++;
                try
                {
                    instrument.Connect(profile.Connection.Serialize());
                    var processor = ((IMsdSupport)instrument).MsdProcessor;
                    Pm3.WaitFor(() => instrument.IsAllParamsLoaded && processor.IsConnected, "PM3 and MSD connected", 30000);

                    msd.Dispose();
                    // Detecting the loss is given up to 40 s.
                    Pm3.WaitFor(() => !processor.IsConnected, "MSD lost", 40000);
                    Pm3.WaitFor(() => lost == 1, "MSD loss reported");
                    // Losing the MSD must not disconnect the chromatograph.
                    Assert.True(instrument.IsConnected);
                }
                finally
                {
                    instrument.Disconnect();
                }
            }
        }
    }
}
