/*
 * Holds one autosampler analysis entry: the vials to sample, the cycle count, the method name and
 * mode, an active flag, the run status and a sample description, raising change notifications
 * through SetProperty. The nested Analyses collection appends entries, seeding each new one from
 * the previous entry. The sample description lives as an ISampleInfo created or parsed by
 * PluginMaster.Current, and Sample exposes it as a string for serialization.
 */
using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using LiquidAutosampler.Helpers;
using LiquidAutosampler.Properties;
using PassivePeripheryCommon.Helpers;
using ObjectToXmlSerializer = PassivePeripheryCommon.ObjectToStringSerializer;

namespace LiquidAutosampler
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(VialItem))]
    [System.Xml.Serialization.XmlInclude(typeof(ConcreteVial))]
    [System.Xml.Serialization.XmlInclude(typeof(DiapasonVial))]
    public class Analysis : NotifyPropertyChanged, ISample
    {
        /// <summary>
        /// A new analysis starts with a single vial, number 1.
        /// </summary>
        private VialItem[] _vials = new VialItem[]{new ConcreteVial {Number = 1}};
        private AnalysisStatus _analysisStatus;
        private bool _isActive = true;
        private int _cycles = 1;
        private string _analysisModeName = Resources.CurrentMethod;
        private ISampleInfo _sampleInfo;
        private Mode _analysisMode;
        private int _currentVial;

        [System.Serializable]
        public sealed class Analyses : ObservableCollection<Analysis>
        {
            public Analysis AddNewAnalysis()
            {
                // The first entry is a fresh default. Later entries are deep copies of the last
                // one, made by serializing it to a string and reading it back, so edits to the new
                // entry leave the previous one unchanged.
                var newA = Count == 0
                    ? new Analysis()
                    : ObjectToXmlSerializer.FromXmlString<Analysis>(ObjectToXmlSerializer.ToXmlString(this[Count - 1]));
                Add(newA);

                return newA;
            }
        }
        
        [System.Xml.Serialization.XmlIgnore]
        public AnalysisStatus Status { get { return !IsActive ? AnalysisStatus.NotActive:_analysisStatus; } set { SetProperty(ref _analysisStatus, value, "Status", "IsBusy"); } }

        public VialItem[] Vials{ get { return _vials; } set { SetProperty(ref _vials, value, "Vials"); } }

        public bool IsActive { get { return _isActive; } set { SetProperty(ref _isActive, value, "IsActive"); } }

        public static IPeripheryPluginMaster Current { get; set; }
        public string Sample
        {
            get
            {
                return SampleInfo.Serialize();
            }
            set
            {
                // Parses the string through the plugin master and replaces SampleInfo, which
                // raises its own change, then raises Sample as well.
                SampleInfo = PluginMaster.Current.GetSampleInfo(value, null);
                RaisePropertyChanged("Sample");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ISampleInfo SampleInfo
        {
            // Created lazily on first read, so reading Sample before any assignment still has an
            // object to serialize.
            get { return _sampleInfo ?? (_sampleInfo = PluginMaster.Current.NewSampleInfo()); }
            private set { SetProperty(ref _sampleInfo, value, "SampleInfo"); }
        }

        public bool IsBusy 
        { 
            get
            {
                // Busy means any status other than these five idle or ended states.
                return !(Status == AnalysisStatus.Waiting 
                    || Status == AnalysisStatus.Missing 
                    || Status == AnalysisStatus.Interrupted 
                    || Status == AnalysisStatus.Finished
                    || Status == AnalysisStatus.NotActive);
            }
        }

        /// <summary>
        /// Clamped to at least one: setting 0 or -3 stores 1.
        /// </summary>
        public int Cycles { get { return _cycles; } set { SetProperty(ref _cycles, Math.Max(value,1), "Cycles"); } }
        /// <summary>
        /// An empty name is ignored and the old one kept; null is not filtered out.
        /// </summary>
        public string AnalysisModeName { get { return _analysisModeName; } set { if (value != string.Empty) SetProperty(ref _analysisModeName, value, "AnalysisModeName"); } }
        /// <summary>
        /// A null mode is ignored, keeping the current one.
        /// </summary>
        public Mode AnalysisMode { get { return _analysisMode; } set { if (value != null) SetProperty(ref _analysisMode, value, "AnalysisMode"); } }

        [System.Xml.Serialization.XmlIgnore]
        public int CurrentVial
        {
            get { return _currentVial; }
            set { SetProperty(ref _currentVial, value, "CurrentVial"); }
        }
    }
}
