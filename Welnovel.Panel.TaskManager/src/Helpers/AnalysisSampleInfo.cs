/*
 * Holds the descriptive fields of one analysis sample as a bindable object behind
 * IAnalysisSampleInfo. Each notifying property keeps a private backing field and passes it to the
 * base SetProperty with a lambda naming the property, so the notification name follows the
 * property if it is renamed. The plain auto-properties are read and written with no event.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.TaskManager.Helpers
{
    /// <summary>
    /// Sample details for one analysis; each setter raises change notification except
    /// InstrumentMethod, IsLastDateMethod, CurrentChromatogram and CalibrationLevelsNames.
    /// </summary>
    public class AnalysisSampleInfo : NotifyPropertyChanged, IAnalysisSampleInfo
    {
        /// <summary>
        /// Property names kept as strings so listeners can match change notifications for these two
        /// properties.
        /// </summary>
        public static string CalibrationChannelsPropertyName = "CalibrationChannels"; 
        public static string CalibrationLevelsCountPropertyName = "CalibrationLevelsCount"; 
        
        #region Analysis models
        /// <summary>
        /// An unset purpose keeps the enum's default value, the member numbered zero.
        /// </summary>
        private AnalysisChromatogramPurpose _purpose;
        public AnalysisChromatogramPurpose Purpose
        {
            get { return _purpose; }
            set
            {
                SetProperty(ref _purpose, value, 
                    ()=>Purpose);
            }
        }

        private string _sampleName;
        public string SampleName
        {
            get { return _sampleName; }
            set
            {
                SetProperty(ref _sampleName, value,
                    ()=>SampleName);
            }
        }

        private string _samplingPlace;
        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set
            {
                SetProperty(ref _samplingPlace, value,
                    ()=>SamplingPlace);
            }
        }

        /// <summary>
        /// DateTime is a value type, so a new object's sampling date is DateTime.MinValue until one
        /// is assigned.
        /// </summary>
        private DateTime _samplingDate;
        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set
            {
                SetProperty(ref _samplingDate, value,
                    ()=>SamplingDate);
            }
        }

        private string _project;
        public string Project
        {
            get { return _project; }
            set
            {
                SetProperty(ref _project, value,
                    ()=>Project);
            }
        }

        private string _method;
        public string Method
        {
            get { return _method; }
            set
            {
                SetProperty(ref _method, value,
                    ()=>Method);
            }
        }

        /// <summary>
        /// Returns the same value as Method.
        /// </summary>
        public string GetMethodName()
        {
            return Method;
        }

        /// <summary>
        /// InstrumentMethod is a separate string from Method: GetMethodName reads Method, never
        /// this one, and setting it raises no change notification.
        /// </summary>
        public string InstrumentMethod { get; set; }

        private string _channels;
        public string Channels
        {
            get { return _channels; }
            set
            {
                SetProperty(ref _channels, value,
                    ()=>Channels);
            }
        }

        /// <summary>
        /// Volume, AnalysisTime and Dilution start at 0.0 in a new object; no unit or range is
        /// checked here.
        /// </summary>
        private double _volume;
        public double Volume
        {
            get { return _volume; }
            set
            {
                SetProperty(ref _volume, value,
                    ()=>Volume);
            }
        }

        private double _analysisTime;
        public double AnalysisTime
        {
            get { return _analysisTime; }
            set
            {
                SetProperty(ref _analysisTime, value,
                    ()=>AnalysisTime);
            }
        }

        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set
            {
                SetProperty(ref _comments, value,
                    ()=>Comments);
            }
        }

        private string _analyst;
        public string Analyst
        {
            get { return _analyst; }
            set
            {
                SetProperty(ref _analyst, value,
                    ()=>Analyst);
            }
        }

        /// <summary>
        /// Dilution starts at 0.0, not 1.0, so a sample whose dilution was never set reads as zero.
        /// </summary>
        private double _dilution;
        public double Dilution
        {
            get { return _dilution; }
            set
            {
                SetProperty(ref _dilution, value,
                    ()=>Dilution);
            }
        }

        /// <summary>
        /// CalibrationLevel and CalibrationLevelsCount are independent ints; nothing here keeps the
        /// level within the count or above zero.
        /// </summary>
        private int _calibrationLevel;
        public int CalibrationLevel
        {
            get { return _calibrationLevel; }
            set
            {
                SetProperty(ref _calibrationLevel, value,
                    ()=>CalibrationLevel);
            }
        }

        /// <summary>
        /// Tag is excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// These two auto-properties raise no change notification, so a bound view does not see
        /// their updates until something else refreshes it.
        /// </summary>
        public bool IsLastDateMethod { get; set; }

        public string CurrentChromatogram { get; set; }

        /// <summary>
        /// The name raised here matches CalibrationChannelsPropertyName, which listeners compare
        /// against incoming notifications.
        /// </summary>
        private string _calibrationChannels;
        public string CalibrationChannels
        {
            get
            {
                return _calibrationChannels;
            }
            set
            {
                SetProperty(ref _calibrationChannels, value, () => CalibrationChannels);
            }
        }

        /// <summary>
        /// The name raised here matches CalibrationLevelsCountPropertyName.
        /// </summary>
        private int _calibrationLevelsCount;
        public int CalibrationLevelsCount
        {
            get
            {
                return _calibrationLevelsCount;
            }
            set
            {
                SetProperty(ref _calibrationLevelsCount, value, () => CalibrationLevelsCount);
            }
        }

        /// <summary>
        /// Starts null; assigning a new array raises no notification, and changes to elements of
        /// the current array are not observed either.
        /// </summary>
        public string[] CalibrationLevelsNames
        {
            get;
            set;
        }

        #endregion
    }
}
