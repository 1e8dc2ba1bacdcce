using System;
using System.Linq;
using EvrelioAutosampler;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Pm3.Device;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using Xunit;
using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
using EvrelioPlugin = EvrelioAutosampler.Plugin;

namespace Welnovel.Panel.Logic.Tests
{
    [Collection("ProfileManager")]
    public class EvrelioTests
    {
        private readonly ConnectedProfile _connected;

        public EvrelioTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        // EvrelioAutosampler on a profile: the Welratra sampler behind the PM3 reports its PeripheryID, the driver binds
        // Evrelio from Periphery\ and the profile gives it a task manager; its sequence sends each vial's
        // program, starts the run, the sampler injects; a vial outside the tray gets its vial error.
        [Fact]
        public void ProfileBindsEvrelioAndItsSequenceRunsEachVial()
        {
            var profile = _connected.Profile;
            var processor = ((IPeripherySupport)profile.Instrument).PeripheryProcessor;
            // The device is shared across the collection, so only commands sent after this count
            // belong to this test.
            var sent = _connected.Device.Received.Count;
            _connected.Device.Sampler = new WelratraSampler();
            try
            {
                Pm3.WaitFor(() => processor.Plugins.OfType<EvrelioPlugin>().Any() && profile.TaskManagers.Any(t => t.Plugin is EvrelioPlugin), "Evrelio bound");
                var plugin = processor.Plugins.OfType<EvrelioPlugin>().Single();
                var taskManager = profile.TaskManagers.Single(t => t.Plugin == plugin);
                var method = _connected.SaveMethod("Evrelio", 60, 0.05);
                var settings = new Settings();
                // Vial 101 lies outside the tray. It is still sent its program, then ends in the
                // vial error checked below.
                foreach (var vial in new[] { 1, 2, 101 })
                {
                    var analysis = new Analysis { Vials = new VialItem[] { new ConcreteVial { Number = vial } } };
                    analysis.SampleInfo.Project = _connected.Project;
                    analysis.SampleInfo.Method = method;
                    analysis.SampleInfo.SampleName = "S" + vial;
                    settings.Analyses.Add(analysis);
                }
                plugin.SetState(Serializer.SerializeToStrig(settings, null), false);

                taskManager.Start();
                Pm3.WaitFor(() => plugin.AnalysesCount == 3, "sequence started");
                // A full three-vial sequence is given up to 120 s.
                Pm3.WaitFor(() => !taskManager.IsBusy, "sequence finished", 120000);

                // Commands to parameter "C" carry each vial's program; its StartVial names the
                // vial.
                var programs = _connected.ReceivedSince(sent).Where(c => c.Device.Id == Autosampler.ID && c.Param.Id == "C").Select(c =>
                {
                    var model = new AutosamplerModel();
                    model.Deserialize((string)c.Data.Item);
                    return (int)model.SampleSequence.StartVial;
                });
                Assert.Equal(new[] { 1, 2, 101 }, programs);
                Assert.Equal(4, plugin.OperativeAutosampler.Status.TotalNumOfSwitchingCyclesForInjectionValve);
                Assert.Equal(101, plugin.OperativeAutosampler.Status.VialError);
            }
            finally
            {
                // The sampler is cleared even on failure, so later tests on the shared device run
                // without it.
                _connected.Device.Sampler = null;
            }
        }
    }
}
