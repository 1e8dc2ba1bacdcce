using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using PassivePeripheryCommon;
using SamplingValve;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Xunit;

namespace Welnovel.OtherPeriphery.Tests
{
    /// <summary>The chromatograph as an old-generation plugin sees it: each start runs through WaitStart.</summary>
    internal class ValveMaster : IPeripheryPluginMaster
    {
        public int Prepared, Started;
        public bool Stopped;
        /// <summary>
        /// Each TryStart switches to WaitStart and back to Begin 200 ms later, so the engine sees
        /// every start go through WaitStart.
        /// </summary>
        private InstrumentStage _stage = InstrumentStage.Begin;
        public ISampleInfo NewSampleInfo() => null;
        public object GetSampleEditor(IEnumerable<ISampleInfo> samples) => null;
        public ISampleInfo GetSampleInfo(string source, Action<string> setter = null) => null;
        public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null)
        {
            Prepared++;
            return true;
        }
        public bool TryStart(IPeripheryPlugin sender, int channel)
        {
            Started++;
            _stage = InstrumentStage.WaitStart;
            // The valve injects and the run begins a little later.
            new Timer(_ => _stage = InstrumentStage.Begin, null, 200, Timeout.Infinite);
            return true;
        }
        public InstrumentStage GetStage(int channel) => _stage;
        public void StopSequences() => Stopped = true;
        public bool TransferMethod(IPeripheryPlugin sender, byte[] method) => true;
        public void DataToPeriphery(IPeripheryPlugin sender, byte[] data) { }
        public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data) { }
        public void PreStart(IPeripheryPlugin sender, int channel) { }
        public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames) => new object[0];
        public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message) => null;
    }

    [Collection("PluginMaster.Current")]
    public class SamplingValveTests
    {
        /// <summary>
        /// The sampling-valve sequence (SamplingValvePlugin.StartSequence hands it to SamplingValveEngine;
        /// the plugin itself builds a WPF control, which Mono cannot load): each cycle of each active
        /// analysis is prepared, started and followed through WaitStart; inactive analyses are skipped.
        /// </summary>
        [Fact]
        public void ValveRunsEveryCycleOfTheActiveAnalyses()
        {
            var master = new ValveMaster();
            // Set on the static shared by the test collection.
            PassivePeripheryCommon.Helpers.PluginMaster.Current = master;
            var settings = new SamplingValveSettings();
            settings.Analyses.Add(new Analysis { Cycles = 2 });
            settings.Analyses.Add(new Analysis { IsActive = false });
            // 2 + 1 active cycles make the 3 prepares and 3 starts expected; the inactive analysis
            // adds none.
            settings.Analyses.Add(new Analysis { Cycles = 1 });
            // The engine is looked up by name and built through reflection with non-public
            // binding, from (settings, master, null).
            var engineType = typeof(SamplingValveSettings).Assembly.GetType("SamplingValve.SamplingValveEngine");
            var engine = Activator.CreateInstance(engineType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { settings, master, null }, null);
            var isBusy = engineType.GetProperty("IsBusy");

            engineType.GetMethod("Start").Invoke(engine, null);
            var until = DateTime.Now.AddSeconds(15);
            Thread.Sleep(200);
            // The loop ends only when the engine is idle and the sequence has stopped, or after 15
            // s; the asserts then show which.
            while (((bool)isBusy.GetValue(engine) || !master.Stopped) && DateTime.Now < until)
                Thread.Sleep(50);

            Assert.Equal(3, master.Prepared);
            Assert.Equal(3, master.Started);
            Assert.True(master.Stopped);
            Assert.Equal(new[] { AnalysisStatus.Finished, AnalysisStatus.NotActive, AnalysisStatus.Finished }, settings.Analyses.Select(a => a.Status).ToArray());
            // The number counts all three analyses, the skipped one included.
            Assert.Equal(3, engineType.GetProperty("CurrentAnalysisNumber").GetValue(engine));
        }
    }
}
