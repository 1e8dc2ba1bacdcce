using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using Xunit;
using Param = Welnovel.Panel.Common.Param;

namespace Welnovel.Panel.Logic.Tests
{
    /// <summary>An autosampler that, asked for its sequence, has one vial's sample prepared and ends the sequence.</summary>
    internal class OneVialSampler : IPeripheryPlugin
    {
        /// <summary>
        /// Init sets Master; StartSequence needs it.
        /// </summary>
        public IPeripheryPluginMaster Master;
        public ISampleInfo Sample;
        /// <summary>
        /// This stays null until StartSequence runs, which tells "not asked yet" apart from
        /// "refused".
        /// </summary>
        public bool? Prepared;
        public string Id => "OneVialSampler";
        public string Name => "One vial sampler";
        public void Init(IPeripheryPluginMaster pluginMaster, string peripheryId) => Master = pluginMaster;
        public void StartSequence(int startChannel, string state)
        {
            // Stopping the sequences right after the one vial ends the plan after a single
            // analysis.
            Prepared = Master.PrepareAnalysis(this, Sample, startChannel, new VialInfo { Number = "1" });
            Master.StopSequences();
        }
        public string GetState() => "";
        public void SetState(string state, bool processingMode) { }
        public IList<IPluginControl> Controls { get; } = new List<IPluginControl>();
        public void DataFromPerihery(byte[] data) { }
        public void Inform(IChromatographInfo info) { }
        public void StopSequence() { }
        public void Inform(ChromEvent chromEvent, object param) { }
        public int AnalysesCount => 1;
        public int CurrentAnalysis => 0;
        public string Icon => "";
        public IEnumerable<ISample> GetSamples(string state) => new ISample[0];
        public StartChannels OccupiedChannels => StartChannels.Start1;
        public event PropertyChangedEventHandler PropertyChanged;
    }

    [Collection("ProfileManager")]
    public class TaskManagerTests
    {
        private readonly ConnectedProfile _connected;

        public TaskManagerTests(ConnectedProfile connected)
        {
            _connected = connected;
        }

        [Fact]
        public void TaskManagerSendsTheMethodOfTheSamplerSampleAndRunsIt()
        {
            var profile = _connected.Profile;
            var instrument = profile.Instrument;
            var sent = _connected.Device.Received.Count;
            // The instrument found the sampler on its periphery bus.
            var sampler = new OneVialSampler { Sample = new SampleInfo { Project = _connected.Project, Method = _connected.SaveMethod("Vial", 65), SampleName = "S1" } };
            // The key is the sampler's AS 1 Id param, matching the "AS" periphery id given to
            // Init.
            var key = new Param("AS", 1, "Id", (ParamInfo)null);
            var processor = ((IPeripherySupport)instrument).PeripheryProcessor;
            processor[key] = sampler;
            var taskManager = TaskManager.TaskManager.Deserialize(null);
            taskManager.Initialize(instrument, profile.InstrumentSettings, profile.Channels, profile, profile.AnalysisProcessorManager);
            taskManager.Instrument = instrument;
            taskManager.Plugin = sampler;
            // SaveMethod already returns a full path, so the name is used as it is.
            taskManager.MethodPathGetter = (project, name) => name;
            taskManager.IsActive = true;
            sampler.Init(new PeripheryPluginMaster(taskManager, (IPeripheryPluginMasterInstrument)instrument, taskManager), "AS");
            try
            {
                taskManager.Start();

                Pm3.WaitFor(() => sampler.Prepared.HasValue, "sample prepared", 30000);
                Assert.True(sampler.Prepared);
                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "T" && c.Param.Id == "Temp" && Equals(c.Data.Item, 65.0)), "method sent");
                Pm3.WaitFor(() => _connected.ReceivedSince(sent).Any(c => c.Device.Id == "H" && c.Param.Id == "RunMethod"), "method run");
                Pm3.WaitFor(() => !taskManager.IsBusy, "plan finished");
            }
            finally
            {
                // Removing the sampler in finally keeps the shared instrument's periphery as it
                // was before the test.
                processor.Remove(key);
            }
        }
    }
}
