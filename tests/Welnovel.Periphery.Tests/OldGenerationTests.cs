using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Welnovel.Panel.Periphery.Processor;
using Welnovel.Panel.Plugin.Common;
using Xunit;

namespace Welnovel.Periphery.Tests
{
    /// <summary>
    /// An old-generation plugin as the GC drivers meet it: installed as Periphery\OldSampler.dll.
    /// </summary>
    public class OldSampler : IActivePeripheryPlugin
    {
        public string Id => "OldSampler";
        public string Name => "Old sampler";
        public IPeripheryPluginMaster Master { get; private set; }
        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId) => Master = pluginMaster;
        /// <summary>
        /// Only "FirstVial" is claimed, and the processor finds this plugin through that id.
        /// </summary>
        public bool CheckSupport(string id) => id == "FirstVial";
        public bool CanStartSequence(string state) => true;
        public void RunMethod() { }
        public string GetState() => "";
        public void SetState(string state, bool processingMode) { }
        public IList<IPluginControl> Controls { get; } = new List<IPluginControl>();
        public void DataFromPerihery(byte[] data) { }
        public void Inform(IChromatographInfo info) { }
        public void StartSequence(int startChannel, string state) { }
        public void StopSequence() { }
        public void Inform(ChromEvent chromEvent, object param) { }
        public int AnalysesCount => 0;
        public int CurrentAnalysis => 0;
        public string Icon => "";
        public IEnumerable<ISample> GetSamples(string state) => new ISample[0];
        public StartChannels OccupiedChannels => StartChannels.Start1;
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class OldGenerationTests
    {
        [Fact]
        public void ManagerLoadsPluginsFromPeripheryFolderAndFindsThemByIdOrSupport()
        {
            // The cache below keys assemblies by their lower-case file name.
            var byId = PeripheryPluginManager.Instance["OldSampler"];

            Assert.Equal("OldSampler", byId?.Id);
            Assert.True(AssemblyCache.Assemblies.ContainsKey("oldsampler.dll"));
            // The driver reports an id that only the active plugin's CheckSupport knows.
            var processor = PeripheryPluginProcessorFactory.Create<int>();
            Assert.Same(byId, processor.GetPlugin("FirstVial"));
            // An id that no plugin supports gives null, not an exception.
            Assert.Null(processor.GetPlugin("Unknown"));
        }

        /// <summary>
        /// Records the purpose that PrepareAnalysis receives. The other members give minimal
        /// answers.
        /// </summary>
        private class Manager : IPeripheryPluginMasterManager
        {
            public SampleInfoChromatogramPurpose PurposeSeen;
            public ISampleInfo NewSampleInfo() => new SampleInfo();
            public object GetSampleEditor(IEnumerable<ISampleInfo> samples) => null;
            public ISampleInfo GetSampleInfo(string source, Action<string> setter = null) => null;
            public bool TryStart(IPeripheryPlugin sender, int channel) => true;

            public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null)
            {
                PurposeSeen = ((SampleInfo)sampleInfo).Purpose;
                return true;
            }
        }

        [Fact]
        public void FakeVialIsPreparedAsIdleAndKeepsItsPurpose()
        {
            var manager = new Manager();
            // Only the manager is given, and the prepare path needs nothing else.
            var master = new PeripheryPluginMaster(manager, null, null);
            var plugin = new OldSampler();
            plugin.Init(master, "OldSampler");
            var sample = (SampleInfo)plugin.Master.NewSampleInfo();
            sample.Purpose = SampleInfoChromatogramPurpose.Calibration;

            // A fake vial reaches the manager as Idle, yet the caller's sample keeps Calibration,
            // so the change is not left on the caller's object.
            Assert.True(plugin.Master.PrepareAnalysis(plugin, sample, 1, new VialInfo { IsFake = true }));
            Assert.Equal(SampleInfoChromatogramPurpose.Idle, manager.PurposeSeen);
            Assert.Equal(SampleInfoChromatogramPurpose.Calibration, sample.Purpose);

            // A real vial passes the purpose through unchanged.
            plugin.Master.PrepareAnalysis(plugin, sample, 1, new VialInfo { IsFake = false });
            Assert.Equal(SampleInfoChromatogramPurpose.Calibration, manager.PurposeSeen);
        }
    }
}
