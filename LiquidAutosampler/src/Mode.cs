using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Configuration;
using LiquidAutosampler.Helpers;
using LiquidAutosampler.Properties;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using ObjectToXmlSerializer = PassivePeripheryCommon.ObjectToStringSerializer;


namespace LiquidAutosampler
{
    /// <summary>
    /// Mode
    /// </summary>
    [Serializable]
    public class Mode : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// List of wrong parameters in a Mode
        /// </summary>
        [XmlIgnore]
        public List<string> ModeWrongParameters;
        /// <summary>
        /// Variable with the properties and method names
        /// </summary>
        [XmlIgnore]
        private readonly ModeParametersInfo modeParametersInfo;
        /// <summary>
        /// Mode speed values
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ModeSpeed> ModeSpeedParams { get; set; }
        /// <summary>
        /// Reagent vial indexes values
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ReagentVialIndexes> ReagentVialIndexesParams { get; set; }

        /// <summary>
        /// Method name
        /// </summary>
        private string _methodName = Resources.CurrentMethod;
        /// <summary>
        /// Method path
        /// </summary>
        private string _methodPath = string.Empty;
        /// <summary>
        /// Number of washing volume
        /// </summary>
        private ushort _washingVolume;
        /// <summary>
        /// Solvent vial number
        /// </summary>
        private byte _solventVialNumber;
        /// <summary>
        /// 'Vial A number' vial index
        /// </summary>
        private byte _vialANumber = 1;
        /// <summary>
        /// Vial B number
        /// </summary>
        private byte _vialBNumber;
        /// <summary>
        /// End volume
        /// </summary>
        private float _endVolume = 0.5F;
        /// <summary>
        /// dilution coefficient
        /// </summary>
        private ushort _dilutionCoefficient = 1;
        /// <summary>
        /// 'Sample volume' for derivatization
        /// </summary>
        private float _derivatizationVolume = 0.1F;
        /// <summary>
        /// 'Sample volume'
        /// </summary>
        private float _sampleVolume = 0.1F;
        /// <summary>
        /// 'Sample volume for analysis'
        /// </summary>
        private float _analysisSampleVolume;
        /// <summary>
        /// Reagent vial number
        /// </summary>
        private byte _reagentVialNumber;
        /// <summary>
        /// Value 'Washing port before dose'
        /// </summary>
        private byte _washingPortBeforeDose;
        /// <summary>
        /// Adding 'Sampling'
        /// </summary>
        private bool _checkSampling;
        /// <summary>
        /// Adding 'Washing port before dose'
        /// </summary>
        private bool _checkWashingPortBeforeDose;     
        /// <summary>
        /// Value 'Washing injection port before dose'
        /// </summary>
        private byte _washingInjectionPortBeforeDose;
        /// <summary>
        /// Adding 'Washing injection port before dose'
        /// </summary>
        private bool _checkWashingInjectionPortBeforeDose;
        /// <summary>
        /// 'Solvent washing in the vial before dose'
        /// </summary>
        private byte _solventWashingInVialBeforeDose;
        /// <summary>
        /// Adding 'Solvent washing in the vial before dose'
        /// </summary>
        private bool _checkSolventWashingInVialBeforeDose;
        /// <summary>
        /// Value 'Dilution'
        /// </summary>
        private bool _dilution;
        /// <summary>
        /// Value 'Derivatization'
        /// </summary>
        private bool _derivatization;
        /// <summary>
        /// Value 'Washing port after dose'
        /// </summary>
        private byte _washingPortAfterDose;
        /// <summary>
        /// Adding 'Washing port after dose'
        /// </summary>
        private bool _checkWashingPortAfterDose;
        /// <summary>
        /// Value 'Washing injection port after dose'
        /// </summary>
        private byte _washingInjectionPortAfterDose;
        /// <summary>
        /// Adding 'Washing injection port after dose'
        /// </summary>
        private bool _checkWashingInjectionPortAfterDose;
        /// <summary>
        /// 'Solvent washing in the vial after dose'
        /// </summary>
        private byte _solventWashingInVialAfterDose;
        /// <summary>
        /// Adding 'Solvent washing in the vial after dose '
        /// </summary>
        private bool _checkSolventWashingInVialAfterDose;
        /// <summary>
        /// Adding a raw in a dictionary
        /// </summary>
        private bool _modeFlag;

 
        /// <summary>
        /// Constructor for Mode
        /// </summary>
        public Mode()
        {
            // Holds the name, format pattern and limits of each validated property; the indexer
            // below looks entries up by property name.
            modeParametersInfo = new ModeParametersInfo();
            ModeWrongParameters = new List<string>();
            ModeSpeedParams = new ObservableCollection<ModeSpeed>();
            ReagentVialIndexesParams = new ObservableCollection<ReagentVialIndexes>();
            // The option lists are filled here rather than kept in the saved settings, because
            // both collections are marked XmlIgnore and would otherwise be empty after a restore.
            AddElementsToComboboxes();
        }

        /// <summary>
        /// Adding elements to combobox
        /// </summary>
        private void AddElementsToComboboxes()
        {
            // Speed choices are offered as text values, so whatever binds to them receives a
            // string, not a number.
            ModeSpeedParams.Add(new ModeSpeed("25"));
            ModeSpeedParams.Add(new ModeSpeed("50"));
            ModeSpeedParams.Add(new ModeSpeed("75"));
            ModeSpeedParams.Add(new ModeSpeed("100"));

            // Reagent vials are picked by letter, in the order A to D.
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("A"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("B"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("C"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("D"));
        }

        /// <summary>
        /// link to diference class with propertyes
        /// </summary>
        [XmlIgnore]
        public Configuration Configuration { get; set; }

        /// <summary>
        /// Method name
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
            set
            {
                _methodName = value;
            }
        }

        /// <summary>
        /// Method path
        /// </summary>
        public string MethodPath
        {
            get { return _methodPath; }
            set
            {
                _methodPath = value;
            }
        }

        /// <summary>
        /// Number of washing volume
        /// </summary>
        public ushort WashingVolume
        {
            get { return _washingVolume; }
            set
            {
                _washingVolume = value; 
                RaisePropertyChanged("WashingVolume");
            }
        }

        /// <summary>
        /// Solvent vial number
        /// </summary>
        public byte SolventVialNumber
        {
            get { return _solventVialNumber; }
            set
            {
                _solventVialNumber = value; 
                RaisePropertyChanged("SolventVialNumber");
            }
        }

        /// <summary>
        /// 'Vial A number' vial index
        /// </summary>
        public byte VialANumber
        {
            get { return _vialANumber; }
            set
            {
                _vialANumber = value; 
                RaisePropertyChanged("VialANumber");
            }
        }

        /// <summary>
        /// Vial B number
        /// </summary>
        public byte VialBNumber
        {
            get { return _vialBNumber; }
            set
            {
                _vialBNumber = value; 
                RaisePropertyChanged("VialBNumber");
            }
        }

        /// <summary>
        /// End volume
        /// </summary>
        public float EndVolume
        {
            get { return _endVolume; }
            set
            {
                _endVolume = value;
                RaisePropertyChanged("EndVolume");
            }
        }

        /// <summary>
        /// dilution coefficient
        /// </summary>
        public ushort DilutionCoefficient
        {
            get { return _dilutionCoefficient; }
            set
            {
                _dilutionCoefficient = value;
                RaisePropertyChanged("DilutionCoefficient");
            }
        }

        /// <summary>
        /// 'Sample volume' for derivatization
        /// </summary>
        public float DerivatizationVolume
        {
            get { return this._derivatizationVolume; }
            set 
            {
               
                _derivatizationVolume = value;
                RaisePropertyChanged("DerivatizationVolume");
            }
        }

        /// <summary>
        /// 'Sample volume'
        /// </summary>
        public float SampleVolume
        {
            get
            {
                return _sampleVolume;
            }
            set
            {
                _sampleVolume = value;
                // Keeps AnalysisSampleVolume in step: it equals SampleVolume while sampling is
                // checked and 0 otherwise. For example, SampleVolume 2.5 with sampling unchecked
                // leaves AnalysisSampleVolume at 0.
                AnalysisSampleVolume = CheckSampling ? value : 0;
                RaisePropertyChanged("SampleVolume");
            }
        }

        /// <summary>
        /// 'Sample volume for analysis'
        /// </summary>
        public float AnalysisSampleVolume
        {
            get { return _analysisSampleVolume; }
            set
            {
                _analysisSampleVolume = value;
                RaisePropertyChanged("AnalysisSampleVolume");
            }
        }

        /// <summary>
        /// Reagent vial number
        /// </summary>
        public byte ReagentVialNumber
        {
            get { return _reagentVialNumber; }
            set
            {
                _reagentVialNumber = value; 
                RaisePropertyChanged("ReagentVialNumber");
            }
        }

        /// <summary>
        /// Value 'Washing port before dose'
        /// </summary>
        public byte WashingPortBeforeDose
        {
            get { return _washingPortBeforeDose; }
            set
            {
                _washingPortBeforeDose = value;
                RaisePropertyChanged("WashingPortBeforeDose");
            }
        }

        /// <summary>
        /// Adding 'Sampling'
        /// </summary>
        public bool CheckSampling
        {
            get
            {
                return _checkSampling;
            }
            set
            {
                _checkSampling = value;
                // The same rule runs from the other side, so toggling sampling copies the current
                // SampleVolume in or resets it to 0. Both setters must keep this logic matching.
                AnalysisSampleVolume = value ? SampleVolume : 0;
                RaisePropertyChanged("CheckSampling");
            }
        }

        /// <summary>
        /// Adding 'Washing port before dose'
        /// </summary>
        public bool CheckWashingPortBeforeDose
        {
            get { return _checkWashingPortBeforeDose; }
            set
            {
                _checkWashingPortBeforeDose = value;
                RaisePropertyChanged("CheckWashingPortBeforeDose");
            }
        }

        /// <summary>
        /// Value 'Washing injection port before dose'
        /// </summary>
        public byte WashingInjectionPortBeforeDose
        {
            get { return _washingInjectionPortBeforeDose; }
            set
            {
                _washingInjectionPortBeforeDose = value;
                RaisePropertyChanged("WashingInjectionPortBeforeDose");
            }
        }

        /// <summary>
        /// Adding 'Washing injection port before dose'
        /// </summary>
        public bool CheckWashingInjectionPortBeforeDose
        {
            get { return _checkWashingInjectionPortBeforeDose; }
            set
            {
                _checkWashingInjectionPortBeforeDose = value;
                RaisePropertyChanged("CheckWashingInjectionPortBeforeDose");
            }
        }

        /// <summary>
        /// 'Solvent washing in the vial before dose'
        /// </summary>
        public byte SolventWashingInVialBeforeDose
        {
            get { return _solventWashingInVialBeforeDose; }
            set
            {
                _solventWashingInVialBeforeDose = value;
                RaisePropertyChanged("SolventWashingInVialBeforeDose");
            }
        }

        /// <summary>
        /// Adding 'Solvent washing in the vial before dose'
        /// </summary>
        public bool CheckSolventWashingInVialBeforeDose
        {
            get { return _checkSolventWashingInVialBeforeDose; }
            set
            {
                _checkSolventWashingInVialBeforeDose = value;
                RaisePropertyChanged("CheckSolventWashingInVialBeforeDose");
            }
        }

        /// <summary>
        /// Value 'Dilution'
        /// </summary>
        public bool Dilution
        {
            get { return _dilution; }
            set
            {
                _dilution = value;
                RaisePropertyChanged("Dilution");
            }
        }

        /// <summary>
        /// Value 'Derivatization'
        /// </summary>
        public bool Derivatization
        {
            get { return _derivatization; }
            set
            {
                _derivatization = value;
                RaisePropertyChanged("Derivatization");
            }
        }

        /// <summary>
        /// Value 'Washing port after dose'
        /// </summary>
        public byte WashingPortAfterDose
        {
            get { return _washingPortAfterDose; }
            set
            {
                _washingPortAfterDose = value;
                RaisePropertyChanged("WashingPortAfterDose");
            }
        }

        /// <summary>
        /// Adding 'Washing port after dose'
        /// </summary>
        public bool CheckWashingPortAfterDose
        {
            get { return _checkWashingPortAfterDose; }
            set
            {
                _checkWashingPortAfterDose = value;
                RaisePropertyChanged("CheckWashingPortAfterDose");
            }
        }

        /// <summary>
        /// Value 'Washing injection port after dose'
        /// </summary>
        public byte WashingInjectionPortAfterDose
        {
            get { return _washingInjectionPortAfterDose; }
            set
            {
                _washingInjectionPortAfterDose = value;
                RaisePropertyChanged("WashingInjectionPortAfterDose");
            }
        }

        /// <summary>
        /// Adding 'Washing injection port after dose'
        /// </summary>
        public bool CheckWashingInjectionPortAfterDose
        {
            get { return _checkWashingInjectionPortAfterDose; }
            set
            {
                _checkWashingInjectionPortAfterDose = value;
                RaisePropertyChanged("CheckWashingInjectionPortAfterDose");
            }
        }

        /// <summary>
        /// 'Solvent washing in the vial after dose'
        /// </summary>
        public byte SolventWashingInVialAfterDose
        {
            get { return _solventWashingInVialAfterDose; }
            set
            {
                _solventWashingInVialAfterDose = value;
                RaisePropertyChanged("SolventWashingInVialAfterDose");
            }
        }

        /// <summary>
        /// Adding 'Solvent washing in the vial after dose '
        /// </summary>
        public bool CheckSolventWashingInVialAfterDose
        {
            get { return _checkSolventWashingInVialAfterDose; }
            set
            {
                _checkSolventWashingInVialAfterDose = value;
                RaisePropertyChanged("CheckSolventWashingInVialAfterDose");
            }
        }

        /// <summary>
        /// Adding a raw in a dictionary
        /// </summary>
        public bool ModeFlag
        {
            get { return _modeFlag; }
            set
            {
                _modeFlag = value;
                RaisePropertyChanged("ModeFlag");
            }
        }

        /// <summary>
        /// Validation for type UInt16
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="min">Minimal value</param>
        /// <param name="max">Maximal value</param>
        /// <returns>View result of validation</returns>
        private static UInt16 Validation(UInt16 newValue, UInt16 oldValue, UInt16 min, UInt16 max)
        {
            // An out-of-range value is not clamped; the old value is returned unchanged. With min
            // 1, max 10, old 5 and new 12, the result is 5. Both bounds are inclusive.
            if (newValue < min)
            {
                return oldValue;
            }
            if (newValue > max)
            {
                return oldValue;
            }
            return newValue;
        }

        /// <summary>
        /// Validation for type Byte
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="min">Minimal value</param>
        /// <param name="max">Maximal value</param>
        /// <returns>View result of validation</returns>
        private static byte Validation(byte newValue, byte oldValue, byte min, byte max)
        {
            // Same rule as the UInt16 overload: keep the old value when the new one falls outside
            // min..max.
            if (newValue < min)
            {
                return oldValue;
            }
            if (newValue > max)
            {
                return oldValue;
            }
            return newValue;
        }

        /// <summary>
        /// Validation for type Single
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="min">Minimal value</param>
        /// <param name="max">Maximal value</param>
        /// <returns>View result of validation</returns>
        private static float Validation(float newValue, float oldValue, float min, float max)
        {
            // Same rule for floats. A NaN newValue fails both comparisons and is returned as it
            // is.
            if (newValue < min)
            {
                return oldValue;
            }
            if (newValue > max)
            {
                return oldValue;
            }       
            return newValue;
        }

        #region RaisePropertyChanged

        /// <summary>
        /// Event handler for binding to properties 
        /// </summary>
        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call event 
        /// </summary>
        /// <param name="name">Property name</param>
        private void RaisePropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the null test and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Button save click
        /// </summary>
        /// <param name="sender">The object where the event handler is attached</param>
        /// <param name="e"></param>
        private void SaveMode_Click(object sender, RoutedEventArgs e)
        {
            // The returned XML string is discarded, so this handler does not store anything by
            // itself.
            ObjectToXmlSerializer.ToXmlString(this);
        }

        /// <summary>
        /// Checking for wrong parameters (interface)
        /// </summary>
        /// <param name="columnName">Property name</param>
        /// <returns>Error text</returns>
        [XmlIgnore]
        public string this[string columnName]
        {
            get 
            {
                ParameterInfoStruct parameterInfo;
                string errorMessage = string.Empty;

                // This throws if columnName is not a public property of Mode. It also throws if
                // the value is null, because value.ToString() is called below.
                System.Object value = this.GetType().GetProperty(columnName).GetValue(this, null);
                TypeCode typeCode = Convert.GetTypeCode(value);

                // Only the first failing check for a property is reported. Each failure also adds
                // the name to ModeWrongParameters, which CanStartSequence uses to block a start.
                for (int i = 0; i < modeParametersInfo.modeParametersInfoList.Length; i++)
                {
                    //Format checking
                    if (modeParametersInfo.modeParametersInfoList[i].Name == columnName)
                    {
                        parameterInfo = modeParametersInfo.modeParametersInfoList[i];

                        // The pattern is matched against the value's default ToString text, so the
                        // decimal separator depends on the current culture.
                        Regex regex = new Regex(parameterInfo.ValueFormat);
                        if (!regex.IsMatch(value.ToString()))
                        {
                            ModeWrongParameters.Add(columnName);
                            return Resources.Validation_ValueFormatError;
                        }  

                        // A format pattern that contains a dot marks a fractional parameter, so
                        // its range is compared as a double. All other parameters are compared as
                        // Int32.
                        if (parameterInfo.ValueFormat.Contains("."))
                        {
                            if ( !ValidationHelper.InRange(Convert.ToDouble(value), Convert.ToDouble(parameterInfo.Min),
                                 Convert.ToDouble(parameterInfo.Max)))
                            {
                                ModeWrongParameters.Add(columnName);
                                // Failures here return at once. The name therefore stays in
                                // ModeWrongParameters until a later call passes every check.
                                return Resources.Validation_ValueRangeOut + " " + parameterInfo.Min?.ToString() + "..." + parameterInfo.Max?.ToString();
                            }                       
                        }
                        else
                        {
                            if ( !ValidationHelper.InRange(Convert.ToInt32(value), Convert.ToInt32(parameterInfo.Min),
                                 Convert.ToInt32(parameterInfo.Max)) )
                            {
                                ModeWrongParameters.Add(columnName);
                                return Resources.Validation_ValueRangeOut + " " + parameterInfo.Min?.ToString() + "..." + parameterInfo.Max?.ToString();
                            }
                        }                     
                    }

                }

                //Limitation of the scale
                if (columnName == "SampleVolume" || columnName == "DerivatizationVolume")
                {
                    // Syringe-based limits apply only after Configuration has been linked; until
                    // then the volumes get no upper bound beyond the table check.
                    if (Configuration != null)
                    {
                        float maxIncrement = 0;
                        if (columnName == "DerivatizationVolume")
                        {
                            // The upper limit is the syringe volume minus 25. For example, a 100
                            // syringe gives a limit of 75.
                            maxIncrement = Configuration.DeviceSyringeVolume - 25;
                        }
                        else if (columnName == "SampleVolume")
                        {
                            // Sample volume is capped by whichever is smaller: syringe volume
                            // minus 25, or loop volume. For example, syringe 500 with loop 100
                            // gives 100, while syringe 100 with loop 100 gives 75.
                            if (Configuration.DeviceSyringeVolume - 25 < Configuration.DeviceLoopVolume)
                            {
                                maxIncrement = Configuration.DeviceSyringeVolume - 25;
                            }
                            else if (Configuration.DeviceSyringeVolume - 25 >=  Configuration.DeviceLoopVolume)
                            {
                                maxIncrement = Configuration.DeviceLoopVolume;
                            }
                        }

                        // Syringes smaller than 400 allow a minimum of 0.1; larger ones require at
                        // least 0.5.
                        if (Configuration.DeviceSyringeVolume < 400)
                        {
                            if (!ValidationHelper.InRange(Convert.ToDouble(value), 0.1F, maxIncrement))
                            {
                                // A failure here adds the name to ModeWrongParameters, so it
                                // blocks CanStartSequence.
                                ModeWrongParameters.Add(columnName);
                                return Resources.Validation_ValueRangeOut + " " + "0,1..." + maxIncrement.ToString();
                            }
                        }
                        else
                        {
                            if (!ValidationHelper.InRange(Convert.ToDouble(value), 0.5F, maxIncrement))
                            {
                                ModeWrongParameters.Add(columnName);
                                return Resources.Validation_ValueRangeOut + " " + "0,5..." + maxIncrement.ToString();
                            }
                        }
                    }
                }

                // Reaching this point means every check passed, so all recorded entries for the
                // property are removed, duplicates included.
                if (ModeWrongParameters.Contains(columnName))
                {
                    ModeWrongParameters.RemoveAll(name => name == columnName);
                }
                return errorMessage; 
            }
        }

        /// <summary>
        /// All checking for wrong parameters (interface)
        /// </summary>
        [XmlIgnore]
        public string Error
        {
            // Errors are reported only through the per-property indexer; the object-wide error
            // text is always empty.
            get { return string.Empty; }
        }
      
    }
}
