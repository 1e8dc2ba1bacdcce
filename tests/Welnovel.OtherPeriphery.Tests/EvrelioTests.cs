using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvrelioAutosampler;
using EvrelioAutosampler.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.VirtualChromatograph.Welratra.Autosampler;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>
    /// The chromatograph relaying the Evrelio autosampler: a program it receives makes the sampler
    /// busy once the GC is asked to start; the run begins, ends, and the sampler goes idle again.
    /// </summary>
    internal class EvrelioMaster : IPeripheryPluginMaster
    {
        /// <summary>
        /// Set after construction, since the plugin is given the master at Init.
        /// </summary>
        public Plugin Plugin;
        public readonly List<AutosamplerModel> Programs = new List<AutosamplerModel>();
        public bool Stopped;
        private InstrumentStage _stage = InstrumentStage.WaitStart;

        /// <summary>
        /// Sends the plugin a status whose sequence state reads 1 while busy and 0 when idle.
        /// </summary>
        private void Report(int sequenceState)
        {
            var model = new AutosamplerModel();
            model.ProgramStatus.CurrentStateOfAnalysisSequence = sequenceState;
            // Serialize gives a Base64 string; the plugin takes the raw bytes.
            Plugin.DataFromPerihery(Convert.FromBase64String(model.Serialize()));
        }

        public bool TryStart(IPeripheryPlugin sender, int channel)
        {
            Report(1);
            _stage = InstrumentStage.Begin;
            // The run lasts a moment; the sampler goes idle after it.
            new Timer(_ => _stage = InstrumentStage.WaitStart, null, 1500, Timeout.Infinite);
            new Timer(_ => Report(0), null, 2500, Timeout.Infinite);
            return true;
        }
        public void DataToPeriphery(IPeripheryPlugin sender, byte[] data)
        {
            var model = new AutosamplerModel();
            model.Deserialize(data);
            // Locked, as programs may arrive on a thread other than the test's.
            lock (Programs) Programs.Add(model);
        }
        public InstrumentStage GetStage(int channel) => _stage;
        public void StopSequences() => Stopped = true;
        public ISampleInfo NewSampleInfo() => new SampleInfo();
        /// <summary>
        /// A sample volume of 2 becomes the injection volume of 2 checked in the test.
        /// </summary>
        public ISampleInfo GetSampleInfo(string source, Action<string> setter = null) => new SampleInfo { SampleVolume = 2, AnalysisTime = 10 };
        public object GetSampleEditor(IEnumerable<ISampleInfo> samples) => null;
        public VialInfo Vial;
        /// <summary>
        /// Keeps the vial so the test can check the chromatogram label.
        /// </summary>
        public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null) { Vial = vialInfo; return true; }
        public bool TransferMethod(IPeripheryPlugin sender, byte[] method) => true;
        public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data) { }
        public void PreStart(IPeripheryPlugin sender, int channel) { }
        public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames) => new object[0];
        public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message) => null;
    }

    /// <summary>
    /// Shares a collection with SamplingValveTests, so the two never run at once.
    /// </summary>
    [Collection("PluginMaster.Current")]
    public class EvrelioTests
    {
        [Fact]
        public void EachVialGetsItsProgramAndRunsOnTheChromatograph()
        {
            var plugin = new Plugin();
            var master = new EvrelioMaster { Plugin = plugin };
            plugin.Init(master, "EvrelioAutosampler");
            Assert.True(plugin.CheckSupport("EvrelioAutosampler"));
            // Two washes here are checked on the program the sampler receives.
            var settings = new Settings { Mode = new Mode { WashPortWashesBeforeInjection = 2 } };
            settings.Analyses.Add(new Analysis { Vials = new VialItem[] { new ConcreteVial { Number = 4 } } });
            plugin.SetState(Welnovel.Panel.Common.Primitives.Helpers.Serializer.SerializeToStrig(settings, null), false);

            plugin.StartSequence(1, null);
            // StopSequences sets Stopped once the sequence is over; the wait ends after 20 s at
            // most.
            Assert.True(SpinWait.SpinUntil(() => master.Stopped, 20000));

            // Single: one vial must give exactly one program.
            var program = master.Programs.Single();
            Assert.Equal(4, program.SampleSequence.StartVial);
            // the chromatogram is labelled with the vial injected, not its place in the list
            Assert.Equal("4", master.Vial.Number);
            Assert.Equal(2f, program.AnalysisProgram.InjectionVolume);
            Assert.Equal(2, program.AnalysisProgram.WashPortWashesBeforeInjection);
            Assert.Equal(1, plugin.AnalysesCount);
        }
    }
}
