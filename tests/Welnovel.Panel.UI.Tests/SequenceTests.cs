/*
 * Three tests cover sequence editing. Merger copies what is set on its EditingObject to every
 * sample in its set, but only between StartWatching and Dispose. The passive settings' Analyses
 * list numbers its entries and builds each new one from the last. Serializer's raw records read
 * back one at a time, each as a stated type. The passive test installs the Master stub as
 * PluginMaster.Current before creating analyses and clears it at the end. The stub answers only
 * sample creation and deserialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PassivePeripheryCommon;
using PassivePeripheryCommon.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Xunit;

namespace Welnovel.Panel.UI.Tests
{
    /// <summary>The sequence editors under the periphery screens: Welnovel.Panel.Periphery.Common.Ui's group edit and PassivePeripheryCommon's passive sequence.</summary>
    public class SequenceTests
    {
        [Fact]
        public void GroupEditCopiesWhatIsTypedIntoOneSelectedSampleToTheOthers()
        {
            var samples = new[] { new SampleInfo(), new SampleInfo(), new SampleInfo() };
            // A sample outside the merger is the control: it must keep its default purpose.
            var alone = new SampleInfo();

            // samples[1] is the sample being edited, and the whole array is the selection its
            // edits spread to.
            using (var merger = new Merger<SampleInfo>(samples, samples[1]))
            {
                merger.StartWatching();
                // Setting the purpose through EditingObject while watching reaches all three
                // samples.
                merger.EditingObject.Purpose = SampleInfoChromatogramPurpose.Calibration;
            }
            // The merger is already disposed here, so this change stays on samples[1]. The
            // expected array shows Baseline only in the middle.
            samples[1].Purpose = SampleInfoChromatogramPurpose.Baseline;

            Assert.Equal(
                new[] { SampleInfoChromatogramPurpose.Calibration, SampleInfoChromatogramPurpose.Baseline, SampleInfoChromatogramPurpose.Calibration },
                Array.ConvertAll(samples, s => s.Purpose));
            // Analysis is the default purpose, since alone was never given one.
            Assert.Equal(SampleInfoChromatogramPurpose.Analysis, alone.Purpose);
        }

        [Fact]
        public void PassiveSequenceAddsACopyOfTheLastAnalysisAndKeepsNumbering()
        {
            // The analyses below are created while this stub is the current master.
            PluginMaster.Current = new Master();
            var settings = new PassivePeripherySettings();
            var first = settings.Analyses.AddNew();
            // The sample is stored as its serialized text, not as an object.
            first.Sample = new SampleInfo { SampleName = "Проба 1" }.Serialize();
            // Cycles 0 and inactive on the first entry make the asserts below show what the new
            // entry copies and what it does not.
            first.Cycles = 0;
            first.IsActive = false;

            var second = settings.Analyses.AddNew();

            Assert.Equal(new[] { 1, 2 }, new[] { first.Number, second.Number });
            // The new entry gets Cycles 1 and NotActive rather than the first entry's values; only
            // the sample is carried over.
            Assert.Equal(1, second.Cycles);
            Assert.Equal(AnalysisStatus.NotActive, second.Status);
            // The copied sample is a separate object holding the same name.
            Assert.NotSame(first.SampleInfo, second.SampleInfo);
            Assert.Equal("Проба 1", ((SampleInfo)second.SampleInfo).SampleName);

            // Removing entry 1 renumbers the remaining entry from 2 to 1.
            settings.Analyses.Remove(first);
            second.IsActive = true;
            second.Status = AnalysisStatus.Paused;
            Assert.Equal(1, second.Number);
            // An active analysis whose status is Paused counts as busy.
            Assert.True(second.IsBusy);
            PluginMaster.Current = null;
        }

        [Fact]
        public void RawDataReadsBackOnlyTheTypeAskedFor()
        {
            using (var stream = new MemoryStream())
            {
                // Two records of different types are written back to back into one stream.
                Serializer.SerializeToRaw(new ComponentInfo { Name = "CH4", Concentration = new ConcentrationInfo { Value = 2.5 } }, stream);
                Serializer.SerializeToRaw(new Version(1, 2), stream);
                // The stream is rewound so reading starts at the first record.
                stream.Position = 0;
                Assert.Equal(2.5, Serializer.DeserializeFromRaw<ComponentInfo>(stream).Concentration.Value);
                // The stream now stands at the Version record. Asking for object still throws, so
                // a record reads back only as the type it was written as, not as a base type.
                Assert.Throws<SerializationException>(() => Serializer.DeserializeFromRaw<object>(stream));
            }
        }

        /// <summary>The sample part of the plugin master, as the Panel's task manager answers it.</summary>
        private class Master : IPeripheryPluginMaster
        {
            /// <summary>
            /// This member and the next are the only ones implemented. They create a sample, or
            /// deserialize one from its stored text, passing the setter through.
            /// </summary>
            public ISampleInfo NewSampleInfo() => new SampleInfo();
            public ISampleInfo GetSampleInfo(string source, Action<string> setter = null) => SampleInfo.Deserialize(source, setter);
            /// <summary>
            /// Every other member throws NotSupportedException, so any call outside sample handling
            /// fails the test.
            /// </summary>
            public object GetSampleEditor(IEnumerable<ISampleInfo> samples) => throw new NotSupportedException();
            public bool PrepareAnalysis(IPeripheryPlugin source, ISampleInfo sampleInfo, int startChannel, VialInfo vialInfo, bool runMethod = true, Action doBetweenStoreParamsAndRunMethod = null) => throw new NotSupportedException();
            public bool TryStart(IPeripheryPlugin sender, int channel) => throw new NotSupportedException();
            public bool TransferMethod(IPeripheryPlugin sender, byte[] method) => throw new NotSupportedException();
            public void DataToPeriphery(IPeripheryPlugin sender, byte[] data) => throw new NotSupportedException();
            public void DataToPeripheryEx(IPeripheryPlugin sender, byte[] data) => throw new NotSupportedException();
            public void PreStart(IPeripheryPlugin sender, int channel) => throw new NotSupportedException();
            public IEnumerable RegisterParameters(IPeripheryPlugin sender, IEnumerable<string> paramNames) => throw new NotSupportedException();
            public InstrumentStage GetStage(int channel) => throw new NotSupportedException();
            public void StopSequences() => throw new NotSupportedException();
            public IPeripheryLogEntry LogMessage(PeripheryLogMessageType messageType, string message) => throw new NotSupportedException();
        }
    }
}
