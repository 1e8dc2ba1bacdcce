/*
 * Drives an old-generation sampler through a two-vial sequence, with test doubles standing in for
 * the Panel and the device, and checks that the AS2MOld settings singleton writes its file on a
 * first load. Sequence is the sampler's model: a list of vials saved as a count followed by each
 * vial, and loaded back in that order. Sampler derives from ASCommonPlugin and compiles each
 * analysis into a one-byte program holding the number of the vial at CurrentAnalysis. Master
 * records the programs and data the sampler sends it and counts stop requests. Its lists are
 * locked because the test polls them while the sampler adds to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.Common;
using Xunit;

namespace Welnovel.Autosamplers.Tests
{
    public class OldSamplerTests
    {
        /// <summary>
        /// The vial list is this model's only state. GetSamples returns those same vials. The
        /// dictionary form is refused: LoadFromDic and SaveToDic both return false.
        /// </summary>
        private class Sequence : ASBaseModel<ASStage>
        {
            public readonly List<ASMethodVial> Vials = new List<ASMethodVial>();
            public Sequence() : base("{Test}") { }
            public override ASMethod<ASStage> GetCurrentMethod() => null;
            public override int GetCountAnalyses() => Vials.Count;
            public override bool LoadFromDic(Dictionary<string, object> dic) => false;
            public override bool SaveToDic(Dictionary<string, object> dic) => false;
            public override IEnumerable<ISample> GetSamples() => Vials;

            public override bool Save(Stream stream)
            {
                // The count goes first so that Load knows how many vials to read; each vial then
                // writes itself in list order.
                stream.WriteCount(Vials.Count);
                foreach (var vial in Vials)
                    vial.Save(stream);
                return true;
            }

            public override bool Load(Stream stream)
            {
                // Read vials are appended to Vials, not swapped in, so any vials already present
                // stay ahead of the loaded ones.
                var count = stream.ReadCount();
                for (var i = 0; i < count; i++)
                {
                    var vial = new ASMethodVial();
                    vial.Load(stream);
                    Vials.Add(vial);
                }
                return true;
            }
        }

        // An old-generation sampler as Welnovel.Panel.Periphery.AS2M, Welnovel.Panel.Periphery.ASHeadSpace, AsHeadSpaceSPME and AuxillaryDevices.TDS build theirs on ASCommon's ASCommonPlugin.
        private class Sampler : ASCommonPlugin<Sequence, ASStage>
        {
            /// <summary>
            /// AutoNextAnalyse makes the end of one analysis move on to the next vial. The lambda
            /// lets the base class build its own Sequence instances.
            /// </summary>
            public Sampler() : base(() => new Sequence(), "Test", "Test") { AutoNextAnalyse = true; }
            /// <summary>
            /// Exposes the base's protected _runningModel so the test can read the vial states of
            /// the sequence that is actually running.
            /// </summary>
            public Sequence Running => _runningModel;
            public override void Init() { }
            public override bool CheckSupport(string id) => id == "Test";
            public override bool CanStartSequence(string state) => true;
            protected override void ProcessDataFromPeriphery(byte[] data) { }

            protected override byte[] Compile(Sequence model, out ASVial vial)
            {
                // CurrentAnalysis indexes Vials directly, so it must stay below Vials.Count. The
                // chosen vial is handed back to the base through the out parameter. With vials 3
                // and 7, analysis 0 compiles to {3} and analysis 1 to {7}.
                vial = model.Vials[CurrentAnalysis];
                // The cast keeps only the low 8 bits of the vial number.
                return new[] { (byte)vial.VialNumber };
            }
        }

        private class Master : IPeripheryPluginMaster
        {
            public readonly List<byte[]> Methods = new List<byte[]>();
            public readonly List<byte[]> Data = new List<byte[]>();
            public int Stops;
            /// <summary>
            /// Every program is accepted and recorded; the lock pairs with the test's locked reads.
            /// </summary>
            public bool TransferMethod(IPeripheryPlugin sender, byte[] method) { lock (Methods) Methods.Add(method); return true; }
            public void DataToPeriphery(IPeripheryPlugin sender, byte[] data) { lock (Data) Data.Add(data); }
            public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data) { }
            public void PreStart(IPeripheryPlugin sender, int channel) { }
            public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames) => new object[0];
            public InstrumentStage GetStage(int channel) => default(InstrumentStage);
            /// <summary>
            /// Stops is incremented without a lock; the test reads it only after the sequence has
            /// ended.
            /// </summary>
            public void StopSequences() { Stops++; }
            public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message) => null;
            public ISampleInfo NewSampleInfo() => null;
            public object GetSampleEditor(IEnumerable<ISampleInfo> samples) => null;
            public ISampleInfo GetSampleInfo(string source, Action<string> setter = null) => null;
            public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null) => true;
            public bool TryStart(IPeripheryPlugin sender, int channel) => true;
        }

        // ASCommon: the sequence of an old-generation sampler runs vial by vial: each vial's program is
        // transferred and the device started ([5, 3]); the GC's start and end of analysis move the
        // vial on to Done and the next vial is prepared; after the last one the sequence ends and
        // the Panel is told to stop.
        [Fact]
        public void SequenceRunsVialByVialOnTheChromatographsEvents()
        {
            var master = new Master();
            var sampler = new Sampler();
            // Init has to come before StartSequence so that the sampler has a master to transfer
            // programs to.
            sampler.Init(master, "Test");
            sampler.Model.Vials.Add(new ASMethodVial { VialNumber = 3 });
            sampler.Model.Vials.Add(new ASMethodVial { VialNumber = 7 });

            // The first vial's program is transferred before StartSequence returns, which is why
            // the next assertions read Methods without waiting.
            sampler.StartSequence(1, null);
            Assert.Equal(new[] { 3 }, master.Methods.Select(a => (int)a[0]));
            Assert.Equal(ASVial.ProcessingState.Sampling, sampler.Running.Vials[0].State);

            sampler.Inform(ChromEvent.StartAnalyse, 1);
            Assert.Equal(ASVial.ProcessingState.Analyse, sampler.Running.Vials[0].State);
            sampler.Inform(ChromEvent.StopAnalyse, 1);
            // The next vial's program arrives asynchronously after StopAnalyse, so the test waits
            // up to 5 s for a second entry before checking states.
            Assert.True(SpinWait.SpinUntil(() => { lock (master.Methods) return master.Methods.Count == 2; }, 5000));
            Assert.Equal(ASVial.ProcessingState.Done, sampler.Running.Vials[0].State);
            Assert.Equal(7, master.Methods[1][0]);

            // StopAnalyse on the last vial ends the sequence, and the master must have been asked
            // to stop exactly once.
            sampler.Inform(ChromEvent.StopAnalyse, 1);
            Assert.True(SpinWait.SpinUntil(() => !sampler.IsRunning, 5000));
            Assert.Equal(1, master.Stops);
            // Other data may reach the master as well; only the packets equal to [5, 3] are
            // counted, one per vial.
            lock (master.Data) Assert.Equal(2, master.Data.Count(a => a.SequenceEqual(new byte[] { 5, 3 })));
        }

        // AS2MOld: on a first run the settings file does not exist yet; Load writes the defaults
        // and reads them back onto the default instance.
        [Fact]
        public void As2MOldSettingsLoadOnFirstRunWritesAndReadsTheDefaults()
        {
            // A fresh GUID file name in the temp folder guarantees the file is absent, as it would
            // be on a first run.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                AS2MOld.Settings.Instance.Load(file);
                Assert.True(File.Exists(file));
                Assert.Empty(AS2MOld.Settings.Instance.Arm.Positions);
            }
            finally
            {
                // File.Delete does not throw when the file is missing, so cleanup also works if
                // Load failed before writing it.
                File.Delete(file);
            }
        }
    }
}
