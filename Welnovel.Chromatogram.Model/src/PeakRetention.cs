/*
 * Retention requirements for a peak. Two allowed time shifts are given as percentages, one for
 * decomposition and one for differences in retention index, along with an optional retention
 * interval.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    [Serializable]
    [DataContract]
    public class PeakRetention : Item
    {
        internal const string TimeProp = "Time";

        [DataMember]
        private PercentValue _time;
        
        /// <summary>Требуемое смещение по времени между тестовой и образцовой хроматограмой из-за разложения</summary>
        public PercentValue Time
        {
            // Never returns null: Time is created on first read as 5 percent and adopted without
            // notification, and assigning null stores a fresh 5 percent value. Index below does
            // the same with 2 percent.
            get { return _time ?? (_time = SetProperty(new PercentValue() { Percent = 5 })); }
            set { SetProperty(ref _time, value ?? new PercentValue() { Percent = 5 }, TimeProp); } 
        }
        
        internal const string IndexProp = "Index";
        
        [DataMember]
        private PercentValue _index;

        /// <summary>Требуемое смещение по времени между тестовой и образцовой хроматограмой из-за различия индексов удерживания</summary>
        public PercentValue Index
        {
            get { return _index ?? (_index = SetProperty(new PercentValue() { Percent = 2 })); }
            set { SetProperty(ref _index, value ?? new PercentValue() { Percent = 2 }, IndexProp); } 
        }

        internal const string BeginTimeProp = "BeginTime";
        
        /// <summary>
        /// Null leaves that bound unset; BeginTime and EndTime are stored independently of each
        /// other.
        /// </summary>
        [DataMember]
        private double? _beginTime;

        /// <summary>Требуемое начало интервала удержания</summary>
        public double? BeginTime
        {
            get { return _beginTime; }
            set { SetProperty(ref _beginTime, value, BeginTimeProp); }
        }

        internal const string EndTimeProp = "EndTime";
        
        [DataMember]
        private double? _endTime;

        /// <summary>Требуемый конец интервала удержания</summary>
        public double? EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value, EndTimeProp); }
        }
    }
}
