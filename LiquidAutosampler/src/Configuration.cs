/*
 * Holds the sampler's device settings as bindable properties and checks them through
 * IDataErrorInfo. Each setter stores its value and raises PropertyChanged, so a view bound with
 * data-error validation can ask the indexer about that property again. The indexer reads the
 * property by reflection and tests it against the matching ConfigurationParametersInfo entries,
 * first for text format and then for numeric range. It then adds the name to
 * ConfigurationWrongParameters or removes it. That list changes only inside the indexer, so it
 * reflects only properties whose errors have been requested since their last change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using LiquidAutosampler.Properties;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace LiquidAutosampler
{
    /// <summary>
    /// The sampler configuration edited on the Configuration tab and sent before every vial
    /// (SamplerWork.ConfigurationBuilder). Values outside the limits of ConfigurationParametersInfo are
    /// listed in ConfigurationWrongParameters, which keeps a sequence from starting (as Mode does for
    /// its parameters).
    /// </summary>
    [Serializable]
    public class Configuration : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Names of properties whose last indexer check failed. A name is added once per failing
        /// check, so checking a bad value twice leaves two entries. One passing check then clears
        /// all of them through RemoveAll. For example, an out-of-range DeviceLoopVolume checked
        /// twice gives two entries, and after a valid value is checked the list holds none.
        /// </summary>
        [XmlIgnore]
        public List<string> ConfigurationWrongParameters = new List<string>();

        /// <summary>
        /// Supplies the Name, ValueFormat, Min and Max entries that the indexer validates against.
        /// Each Configuration has its own instance, and it is never replaced.
        /// </summary>
        [XmlIgnore]
        private readonly ConfigurationParametersInfo configurationParametersInfo = new ConfigurationParametersInfo();

        /// <summary>The mode the sample volume limits are checked against (linked by Settings).</summary>
        [XmlIgnore]
        public Mode Mode { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removed between the null test
            // and the call cannot leave a null delegate to invoke. With no subscribers, nothing is
            // raised.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private ushort _deviceSyringeVolume;
        /// <summary>
        /// Every setter in this class raises PropertyChanged even when the value is unchanged, so
        /// each assignment gives a bound view a new chance to re-run validation.
        /// </summary>
        public ushort DeviceSyringeVolume
        {
            get { return _deviceSyringeVolume; }
            set { _deviceSyringeVolume = value; OnPropertyChanged("DeviceSyringeVolume"); }
        }

        private float _deviceSyringeScaleLength;
        public float DeviceSyringeScaleLength
        {
            get { return _deviceSyringeScaleLength; }
            set { _deviceSyringeScaleLength = value; OnPropertyChanged("DeviceSyringeScaleLength"); }
        }

        private float _deviceThinNeedleTapInletDepth;
        public float DeviceThinNeedleTapInletDepth
        {
            get { return _deviceThinNeedleTapInletDepth; }
            set { _deviceThinNeedleTapInletDepth = value; OnPropertyChanged("DeviceThinNeedleTapInletDepth"); }
        }

        private float _deviceThickNeedleWashingPortInletDepth;
        public float DeviceThickNeedleWashingPortInletDepth
        {
            get { return _deviceThickNeedleWashingPortInletDepth; }
            set { _deviceThickNeedleWashingPortInletDepth = value; OnPropertyChanged("DeviceThickNeedleWashingPortInletDepth"); }
        }

        private float _deviceThinNeedleWashingPortInletDepth;
        public float DeviceThinNeedleWashingPortInletDepth
        {
            get { return _deviceThinNeedleWashingPortInletDepth; }
            set { _deviceThinNeedleWashingPortInletDepth = value; OnPropertyChanged("DeviceThinNeedleWashingPortInletDepth"); }
        }

        private float _deviceThickNeedleSampleVialInletDepth;
        public float DeviceThickNeedleSampleVialInletDepth
        {
            get { return _deviceThickNeedleSampleVialInletDepth; }
            set { _deviceThickNeedleSampleVialInletDepth = value; OnPropertyChanged("DeviceThickNeedleSampleVialInletDepth"); }
        }

        private float _deviceThinNeedleSampleVialInletDepth;
        public float DeviceThinNeedleSampleVialInletDepth
        {
            get { return _deviceThinNeedleSampleVialInletDepth; }
            set { _deviceThinNeedleSampleVialInletDepth = value; OnPropertyChanged("DeviceThinNeedleSampleVialInletDepth"); }
        }

        private float _deviceThickNeedleSolventVialInletDepth;
        public float DeviceThickNeedleSolventVialInletDepth
        {
            get { return _deviceThickNeedleSolventVialInletDepth; }
            set { _deviceThickNeedleSolventVialInletDepth = value; OnPropertyChanged("DeviceThickNeedleSolventVialInletDepth"); }
        }

        private float _deviceThinNeedleSolventVialInletDepth;
        public float DeviceThinNeedleSolventVialInletDepth
        {
            get { return _deviceThinNeedleSolventVialInletDepth; }
            set { _deviceThinNeedleSolventVialInletDepth = value; OnPropertyChanged("DeviceThinNeedleSolventVialInletDepth"); }
        }

        /// <summary>
        /// The byte properties can only hold 0 to 255 and the ushort ones 0 to 65535. Any tighter
        /// limits come from ConfigurationParametersInfo and are checked in the indexer, not here.
        /// </summary>
        private byte _deviceCarriageSpeed;
        public byte DeviceCarriageSpeed
        {
            get { return _deviceCarriageSpeed; }
            set { _deviceCarriageSpeed = value; OnPropertyChanged("DeviceCarriageSpeed"); }
        }

        private byte _deviceNeedleSpeed;
        public byte DeviceNeedleSpeed
        {
            get { return _deviceNeedleSpeed; }
            set { _deviceNeedleSpeed = value; OnPropertyChanged("DeviceNeedleSpeed"); }
        }

        private byte _deviceSyringeAnalysisSpeed;
        public byte DeviceSyringeAnalysisSpeed
        {
            get { return _deviceSyringeAnalysisSpeed; }
            set { _deviceSyringeAnalysisSpeed = value; OnPropertyChanged("DeviceSyringeAnalysisSpeed"); }
        }

        private byte _deviceSyringeWashingSpeed;
        public byte DeviceSyringeWashingSpeed
        {
            get { return _deviceSyringeWashingSpeed; }
            set { _deviceSyringeWashingSpeed = value; OnPropertyChanged("DeviceSyringeWashingSpeed"); }
        }

        private float _deviceEmptyVolume;
        public float DeviceEmptyVolume
        {
            get { return _deviceEmptyVolume; }
            set { _deviceEmptyVolume = value; OnPropertyChanged("DeviceEmptyVolume"); }
        }

        private float _deviceAdditionalVolume;
        public float DeviceAdditionalVolume
        {
            get { return _deviceAdditionalVolume; }
            set { _deviceAdditionalVolume = value; OnPropertyChanged("DeviceAdditionalVolume"); }
        }

        private ushort _deviceLoopVolume;
        public ushort DeviceLoopVolume
        {
            get { return _deviceLoopVolume; }
            set { _deviceLoopVolume = value; OnPropertyChanged("DeviceLoopVolume"); }
        }

        private float _deviceAirSegment;
        public float DeviceAirSegment
        {
            get { return _deviceAirSegment; }
            set { _deviceAirSegment = value; OnPropertyChanged("DeviceAirSegment"); }
        }

        private float _deviceOverflowCoefficient;
        public float DeviceOverflowCoefficient
        {
            get { return _deviceOverflowCoefficient; }
            set { _deviceOverflowCoefficient = value; OnPropertyChanged("DeviceOverflowCoefficient"); }
        }

        private byte _deviceInjectionDelay;
        public byte DeviceInjectionDelay
        {
            get { return _deviceInjectionDelay; }
            set { _deviceInjectionDelay = value; OnPropertyChanged("DeviceInjectionDelay"); }
        }

        private byte _deviceSelectionDelay;
        public byte DeviceSelectionDelay
        {
            get { return _deviceSelectionDelay; }
            set { _deviceSelectionDelay = value; OnPropertyChanged("DeviceSelectionDelay"); }
        }

        [XmlIgnore]
        public string this[string columnName]
        {
            get
            {
                // columnName must name a public instance property of this class, because
                // GetProperty returns null otherwise and the GetValue call on that null throws.
                var value = GetType().GetProperty(columnName).GetValue(this, null);
                // Every entry whose Name equals columnName is checked in turn, and the first
                // failing entry ends the call. A property with no matching entry always passes.
                foreach (var parameterInfo in configurationParametersInfo.configurationParametersInfoList)
                {
                    if (parameterInfo.Name != columnName) continue;
                    string error = null;
                    // The format test runs on value.ToString(), so a float is matched in the
                    // current culture's text form. IsMatch accepts a match anywhere in that text
                    // unless ValueFormat is itself anchored.
                    if (!new Regex(parameterInfo.ValueFormat).IsMatch(value.ToString()))
                    {
                        error = Resources.Validation_ValueFormatError;
                    }
                    else if (!Convert.ToDouble(value).InRange(Convert.ToDouble(parameterInfo.Min), Convert.ToDouble(parameterInfo.Max)))
                    {
                        // The range test runs only when the format matched. The message appends
                        // the limits as text: Min 1 and Max 100 give the resource text followed by
                        // " 1...100".
                        error = Resources.Validation_ValueRangeOut + " " + parameterInfo.Min + "..." + parameterInfo.Max;
                    }
                    if (error != null)
                    {
                        ConfigurationWrongParameters.Add(columnName);
                        return error;
                    }
                }
                // Reached only when no entry reported an error, so the name is dropped along with
                // any duplicates from earlier failures, and the empty string marks the value as
                // valid.
                ConfigurationWrongParameters.RemoveAll(name => name == columnName);
                return string.Empty;
            }
        }

        [XmlIgnore]
        public string Error
        {
            // No object-level error is reported; all validation runs per property through the
            // indexer.
            get { return string.Empty; }
        }
    }
}
