// An example of the virtual chromatograph's host, which is not in the repository, doing its part for an autosampler
// plugin and no more: it finds the plugin through Welnovel.VirtualChromatograph.Common's LcDevicePluginManager (the Welratra one, Welnovel.VirtualChromatograph.Welratra), gets its
// device (GetDevice), gives the device's serial connection the port that the app setting WelratraPort names (not
// the first port found), opens it and runs the device: its identity and status, a two-vial program relayed as the
// method C (vials 1-2, one injection each, 0.1 min analysis), the injections it reports (external starts), and an
// injection of a vial outside its tray, which the device refuses.
// Start: mono bin/Welnovel.LcHost.Example.exe
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.VirtualChromatograph.Common;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;

namespace Welnovel.LcHost.Example
{
    public static class Program
    {
        public static int Main()
        {
            var plugin = LcDevicePluginManager.Instance.Plugins.FirstOrDefault(p => p.DeviceClass == LcDeviceClass.Autosampler);
            if (plugin == null)
            {
                Console.WriteLine("No autosampler plugin beside the program.");
                return 1;
            }
            var device = plugin.GetDevice();
            var connection = (ILcSerialConnection)device.Connection;
            connection.Port = ConfigurationManager.AppSettings["WelratraPort"];
            if (!connection.Open())
            {
                Console.WriteLine("{0}: cannot open {1}.", device.Name, connection.Port);
                return 1;
            }
            try
            {
                return Run(device, Console.Out) ? 0 : 1;
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>Runs a connected autosampler; false when it does not answer or does not finish its program.</summary>
        public static bool Run(ILcRemoteDevice device, TextWriter log)
        {
            var sampler = (ILcAutosamplerDevice)device;
            Func<AutosamplerModel> read = () =>
            {
                var model = new AutosamplerModel();
                model.Deserialize(sampler.C);
                return model;
            };
            if (!SpinWait.SpinUntil(() => (device.Serial ?? "").Trim('\0').Length > 0, 10000))
            {
                log.WriteLine("{0}: no answer.", device.Name);
                return false;
            }
            var state = read();
            var info = state.InstrumentInformation;
            log.WriteLine("{0}: {1} {2}, serial {3}, periphery id {4}", device.Name, info.ManufacturerId.Trim('\0'), info.ManufacturerDeviceId.Trim('\0'), device.Serial.Trim('\0'), sampler.PeripheryID);
            log.WriteLine("Status: sequence {0}, vial error {1}, injection valve cycles {2}, tray {3} x {4}",
                          state.ProgramStatus.CurrentStateOfAnalysisSequence == AnalysisSequenceState.AnalysisSequenceRunning ? "running" : "stopped",
                          state.Status.VialError, state.Status.TotalNumOfSwitchingCyclesForInjectionValve, state.Positions.PositionsX, state.Positions.PositionsY);

            var injections = 0;
            sampler.OnExternalStart += (s, e) => log.WriteLine("Injection {0}: vial {1}", ++injections, read().ProgramStatus.CurrentVialOfSequence);
            state.SampleSequence.StartVial = 1;
            state.SampleSequence.EndVial = 2;
            state.SampleSequence.NumberOfInjectionsForEachVial = 1;
            state.AnalysisProgram.AnalysisTime = 0.1f;
            sampler.C = state.Serialize();
            device.StartAnalysis();
            if (!SpinWait.SpinUntil(() => injections == 2 && read().ProgramStatus.CurrentStateOfAnalysisSequence == AnalysisSequenceState.AnalysisSequenceStopped, 60000))
            {
                log.WriteLine("The program did not finish: {0} injections.", injections);
                return false;
            }
            log.WriteLine("Program done: injection valve cycles {0}", read().Status.TotalNumOfSwitchingCyclesForInjectionValve);

            var outside = (ushort)(state.Positions.PositionsX * state.Positions.PositionsY + 1);
            log.WriteLine("Inject vial {0}: {1}", outside, ((Autosampler)device).Commands.InjectSpecifiedVial(outside) ? "accepted" : "refused by the device");
            return true;
        }
    }
}
