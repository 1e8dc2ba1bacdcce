/*
 * Describes one sequence row: sample, vial list, cycle count, mode id and run status, raising
 * property-change notifications for binding. Status, SampleInfo and CurrentVial are excluded from
 * XML, so only the configuration persists, with the sample carried as the Sample string. The
 * nested Analyses collection adds rows by copying the last one.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace AS2MOld
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the concrete VialItem subclasses held in the
    /// base-typed Vials array.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(VialItem))]
    [System.Xml.Serialization.XmlInclude(typeof(ConcreteVial))]
    [System.Xml.Serialization.XmlInclude(typeof(DiapasonVial))]
    public class Analysis : NotifyPropertyChanged, ISample
    {
        [Serializable]
        public sealed class Analyses : ObservableCollection<Analysis>
        {
            public Analysis AddNew()
            {
                // The serialize-then-deserialize round trip gives a deep copy, so the new row
                // inherits the last row's vials, cycles, mode and sample without sharing
                // references; an empty collection gets one cycle and vial 1.
                var analysis = Count == 0
                    ? new Analysis()
                    : Serializer.DeserializeFromString<Analysis>(Serializer.SerializeToStrig(this[Count - 1], null),
                        null);
                Add(analysis);
                return analysis;
            }
        }

        private int _cycles = 1;
        private VialItem[] _vials = {new ConcreteVial {Number = 1}};

        private AnalysisStatus _status;

        [System.Xml.Serialization.XmlIgnore]
        public AnalysisStatus Status
        {
            get
            {
                // Inactive rows report NotActive whatever status the engine stored, which is why
                // IsActive also raises a Status change.
                if (IsActive == false)
                {
                    return AnalysisStatus.NotActive;
                }

                return _status;
            }

            set { SetProperty(ref _status, value, "Status", "IsBusy"); }
        }

        private bool _isActive = true;

        public String Sample
        {
            get { return SampleInfo.Serialize(); }
            set
            {
                // Rebuilds the sample info through PluginMaster.Current, so deserializing an
                // Analysis needs Init to have run first.
                SampleInfo = PluginMaster.Current.GetSampleInfo(value, null);
                RaisePropertyChanged("Sample");
            }
        }

        private ISampleInfo _sampleInfo;

        [System.Xml.Serialization.XmlIgnore]
        public ISampleInfo SampleInfo
        {
            get
            {
                return _sampleInfo ?? (_sampleInfo = PluginMaster.Current.NewSampleInfo());
            }

            private set
            {
                SetProperty(ref _sampleInfo, value, "SampleInfo");
            }
        }

        public Boolean IsBusy
        {
            get
            {
                // True for running states such as RunMethod, Sampling, Analysis and Paused; the
                // Status setter raises IsBusy as well.
                return (Status != AnalysisStatus.NotActive &&
                    Status != AnalysisStatus.Waiting &&
                    Status != AnalysisStatus.Interrupted &&
                    Status != AnalysisStatus.Finished &&
                    Status != AnalysisStatus.Missing &&
                    Status != AnalysisStatus.NotActive);
            }
        }

        public Int32 Cycles
        {
            get { return _cycles; }
            // Clamped to at least 1, so setting 0 or -3 stores 1.
            set { SetProperty(ref _cycles, Math.Max(value, 1), "Cycles"); }
        }

        private int _currentVial;

        [System.Xml.Serialization.XmlIgnore]
        public Int32 CurrentVial
        {
            get { return _currentVial; }
            // Engine resets this to 0 each cycle and increments it per vial.
            set { SetProperty(ref _currentVial, value, "CurrentVial"); }
        }

        public VialItem[] Vials
        {
            get { return _vials; }
            set { SetProperty(ref _vials, value, "Vials"); }
        }

        public Boolean IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, "IsActive", "Status"); }
        }

        private String _modeId = "{8AC2394C-1F3B-4E17-9BB2-56E2A377627C}";
        public String ModeId
        {
            get { return _modeId; }
            set { SetProperty(ref _modeId, value, "ModeId"); }
        }
    }
}
