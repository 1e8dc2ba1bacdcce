/*
 * Holds one entry of an autosampler run sequence: the sample information, the vial items to
 * inject, a repeat count and the run status, raising change notifications through SetProperty. For
 * XML the sample is stored as the string from SampleInfo.Serialize and rebuilt through
 * PluginMaster.Current when set, while SampleInfo, Status and CurrentVial are left out. Status
 * reads NotActive whenever IsActive is false, and IsBusy is derived from Status, so their setters
 * also notify the properties that depend on them. The nested Analyses collection adds each new
 * entry as a copy of the last one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using EvrelioAutosampler.Helpers;
using PassivePeripheryCommon.Helpers;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Analysis information model
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(VialItem))]
    [XmlInclude(typeof(ConcreteVial))]
    [XmlInclude(typeof(DiapasonVial))]
    public class Analysis : NotifyPropertyChanged, ISample
    {
        /// <summary>
        /// Analysis collection that represents sequence of analisises
        /// </summary>
        [Serializable]
        public sealed class Analyses : ObservableCollection<Analysis>
        {
            /// <summary>
            /// Adds new analysis
            /// </summary>
            /// <returns></returns>
            public Analysis AddNew()
            {
                // An empty list gets a default analysis; otherwise the last entry is round-tripped
                // through Serializer, so the new row starts with the same sample, vials and
                // cycles.
                var newItem = Count == 0
                                  ? new Analysis()
                                  : Serializer.DeserializeFromString<Analysis>(Serializer.SerializeToStrig(this[Count - 1], null), null);
                Add(newItem);
                return newItem;
            }
        }

        private int _cycles = 1;
        /// <summary>
        /// A new analysis injects a single vial, number 1.
        /// </summary>
        private VialItem[] _vials = { new ConcreteVial { Number = 1 } };
        private bool _isActive = true;
        private AnalysisStatus _status;

        /// <summary>
        /// Gets analysis status
        /// </summary>
        [XmlIgnore]
        public AnalysisStatus Status
        {
            // The stored status is kept while the analysis is inactive and shows again once
            // IsActive turns true.
            get { return IsActive ? _status : AnalysisStatus.NotActive; }
            // IsBusy is notified too because its value is computed from Status.
            set { SetProperty(ref _status, value, () => Status, () => IsBusy); }
        }

        /// <summary>
        /// Gets or sets all sample information
        /// </summary>
        public string Sample
        {
            get { return SampleInfo.Serialize(); }
            set
            {
                // The getter serializes whatever SampleInfo currently holds, so reading Sample
                // back gives the plugin master's form of the string.
                SampleInfo = PluginMaster.Current.GetSampleInfo(value, null);
                RaisePropertyChanged(() => Sample);
            }
        }

        private ISampleInfo _sampleInfo;

        /// <summary>
        /// Gets sample info
        /// </summary>
        [XmlIgnore]
        public ISampleInfo SampleInfo
        {
            // Created lazily so that the Sample getter always has an object to serialize.
            get { return _sampleInfo ?? (_sampleInfo = PluginMaster.Current.NewSampleInfo()); }
            private set { SetProperty(ref _sampleInfo, value, () => SampleInfo); }
        }

        /// <summary>
        /// Gets busy value
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Busy means any status outside these five, for example Waiting, RunMethod,
                // Sampling, Analysis or Paused.
                return Status != AnalysisStatus.NotStarted
                       && Status != AnalysisStatus.Interrupted
                       && Status != AnalysisStatus.Finished
                       && Status != AnalysisStatus.Missing
                       && Status != AnalysisStatus.NotActive;
            }
        }

        /// <summary>
        /// Gets or sets samples lasts measurement times
        /// </summary>
        public int Cycles
        {
            get { return _cycles; }
            // Clamped to at least 1: setting 0 or -3 stores 1, so the engine runs every analysis
            // at least once.
            set { SetProperty(ref _cycles, Math.Max(value, 1), () => Cycles); }
        }

        /// <summary>
        /// Engine resets this to 0 at the start of each cycle and increments it after each vial.
        /// </summary>
        private int _currentVial;

        /// <summary>
        /// Gets or sets current vial
        /// </summary>
        [XmlIgnore]
        public int CurrentVial
        {
            get { return _currentVial; }
            set { SetProperty(ref _currentVial, value, () => CurrentVial); }
        }

        /// <summary>
        /// Gets or sets vials
        /// </summary>
        public VialItem[] Vials
        {
            get { return _vials; }
            set { SetProperty(ref _vials, value, () => Vials); }
        }

        /// <summary>
        /// Gets/sets IsActive
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            // Status is notified as well because its getter depends on IsActive.
            set { SetProperty(ref _isActive, value, () => IsActive, () => Status); }
        }
    }
}
