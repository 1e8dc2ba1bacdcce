/*
 * Holds one analysis entry of a sequence: its position number, run status, active flag, cycle
 * count and sample description. The sample is stored as a string. Reading Sample serializes
 * SampleInfo, and setting it (as XML loading does) rebuilds SampleInfo through
 * PluginMaster.Current, so that plugin must be assigned first. Status, SampleInfo and IsBusy are
 * marked XmlIgnore, so an XML round trip does not carry the run state.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using PassivePeripheryCommon.Helpers;

namespace PassivePeripheryCommon
{
    [Serializable]
    public class Analysis : NotifyPropertyChanged, ISample
    {
        private int _number;
        private AnalysisStatus _status;
        private ISampleInfo _sampleInfo;

        public int Number
        {
            get { return _number; }
            set { SetProperty(ref _number, value); }
        }

        [XmlIgnore]
        public AnalysisStatus Status
        {
            // An inactive entry reports NotActive whatever status was stored, and the stored
            // status shows again once IsActive is set back to true.
            get { return !IsActive ? AnalysisStatus.NotActive : _status; }
            set { SetProperty(ref _status, value, "Status", "IsBusy"); }
        }

        public string Sample
        {
            get { return SampleInfo.Serialize(); }
            set
            {
                SampleInfo = PluginMaster.Current.GetSampleInfo(value);
                RaisePropertyChanged("Sample");
            }
        }

        private bool _isActive = true;
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value, "IsActive", "Status"); }
        }

        private int _cycles = 1;
        public int Cycles
        {
            get { return _cycles; }
            // Values below 1 are clamped, e.g. 0 or -3 are stored as 1.
            set { SetProperty(ref _cycles, value < 1 ? 1 : value); }
        }

        [XmlIgnore]
        public ISampleInfo SampleInfo
        {
            // Created on first read through the plugin, so a new Analysis needs
            // PluginMaster.Current set before its sample is touched.
            get { return _sampleInfo ?? (_sampleInfo = PluginMaster.Current.NewSampleInfo()); }
            private set { SetProperty(ref _sampleInfo, value); }
        }

        /// <summary>
        /// Возвращает true, если методика в процессе исполнения
        /// </summary>
        [XmlIgnore]
        public bool IsBusy
        {
            get
            {
                return Status == AnalysisStatus.Analysis
                    || Status == AnalysisStatus.RunMethod
                    || Status == AnalysisStatus.Paused
                    || Status == AnalysisStatus.WaitingStart;
            }
        }
    }
}
