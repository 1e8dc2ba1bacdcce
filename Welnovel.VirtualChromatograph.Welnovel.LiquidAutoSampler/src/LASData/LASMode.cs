/*
 * Holds the settings of one liquid autosampler method and exposes them as bindable properties. The
 * method runs as optional washes before the dose, then dilution, derivatization and sampling, then
 * optional washes after the dose. Every setter shown except MethodPath raises PropertyChanged, so
 * a bound view sees each change. Serialize passes each setting to a StreamWrapper as a getter and
 * setter pair in a fixed order, and that order is the binary layout. SampleVolume and
 * CheckSampling together keep the derived AnalysisSampleVolume up to date, and IsEmptyMethod and
 * IsAnalysisMethod read the step flags to classify the method.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Carries both a DataContract and the Serializable attribute, so its contract members and its
    /// fields can be persisted, while the Serialize method writes a separate compact binary form.
    /// </summary>
    [Serializable, DataContract]
    public class LASMode : ILasMode, IFrame, IBinarySerializable, INotifyPropertyChanged, IMode
    {
        /// <summary>
        /// Starts empty in the constructor; the XmlIgnore attributes here and below keep these view
        /// helpers out of XML output.
        /// </summary>
        [XmlIgnore]
        public List<string> ModeWrongParameters;
        /// <summary>
        /// Holds the speed choices offered in a combobox; the constructor fills it with four
        /// entries.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ModeSpeed> ModeSpeedParams{ get; set;}
        [XmlIgnore]
        public ObservableCollection<ReagentVialIndexes> ReagentVialIndexesParams{ get; set;}
        /// <summary>
        /// Created once in the constructor and never reassigned, since it is readonly.
        /// </summary>
        [XmlIgnore]
        readonly ModeParametersInfo modeParametersInfo;

        /// <summary>
        /// Builds the helper collections before filling them, because AddElementsToComboboxes adds
        /// to ModeSpeedParams and ReagentVialIndexesParams and would fail on null collections.
        /// </summary>
        public LASMode()
        {
            modeParametersInfo = new ModeParametersInfo();
            ModeWrongParameters = new List<string>();
            ModeSpeedParams = new ObservableCollection<ModeSpeed>();
            ReagentVialIndexesParams = new ObservableCollection<ReagentVialIndexes>();
            AddElementsToComboboxes();
        }
        /// <summary>
        /// Adds the speeds 25, 50, 75 and 100 and the reagent vial letters A to D as strings. Each
        /// new instance gets its own fresh copies of these lists.
        /// </summary>
        private void AddElementsToComboboxes()
        {
            ModeSpeedParams.Add(new ModeSpeed("25"));
            ModeSpeedParams.Add(new ModeSpeed("50"));       
            ModeSpeedParams.Add(new ModeSpeed("75"));
            ModeSpeedParams.Add(new ModeSpeed("100"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("A"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("B"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("C"));
            ReagentVialIndexesParams.Add(new ReagentVialIndexes("D"));
        }
        [DataMember]
        public string MethodName
        {
            get => _methodName;
            set
            {
                _methodName = value;
                RaisePropertyChanged("MethodName");
            }
        }
        [DataMember]
        public string MethodId
        {
            get => _methodId;
            set 
            {
                _methodId = value;
                RaisePropertyChanged("MethodId");
            }
        }
        /// <summary>
        /// Unlike the other setters, this one raises no PropertyChanged, so a binding on MethodPath
        /// does not refresh when it is changed in code.
        /// </summary>
        [DataMember]
        public string MethodPath
        {
            get => _methodPath;
            set => _methodPath = value;
        }
        /// <summary>
        /// Written in braced, hyphenated form, unlike the ids generated for _methodId, which have
        /// no braces or hyphens.
        /// </summary>
        public const string DefaultModeId = "{C824BF5A-D6A2-41AA-ABD4-D7C6A0759A7A}";
        string _methodName = "CurrentMethod";
        /// <summary>
        /// Every new instance gets a fresh id: the "N" format gives 32 hex digits with no hyphens
        /// or braces.
        /// </summary>
        string _methodId = Guid.NewGuid().ToString("N");
        string _methodPath = string.Empty;
        byte _solventVialNumber;
        byte _vialANumber;
        byte _vialBNumber;
        float _endVolume;
        ushort _dilutionCoefficient;
        float _derivatizationVolume;
        float _sampleVolume;
        float _analysisSampleVolume;
        byte _reagentVialNumber;
        byte _vialNumber;
        byte _washingPortBeforeDoseNumber;
        bool _checkSampling;
        bool _checkWashingPortBeforeDose;
        byte _washingInjectionPortBeforeDoseNumber;
        bool _checkWashingInjectionPortBeforeDose;
        byte _solventWashingInVialBeforeDoseNumber;
        bool _checkSolventWashingInVialBeforeDose;
        bool _dilution;
        bool _derivatization;
        byte _washingPortAfterDoseNumber;
        bool _checkWashingPortAfterDose;
        byte _washingInjectionPortAfterDoseNumber;
        bool _checkWashingInjectionPortAfterDose;
        byte _solventWashingInVialAfterDoseNumber;
        bool _checkSolventWashingInVialAfterDose;
        /// <summary>
        /// The only setting with a non-zero start value; every other numeric and flag field starts
        /// at its type default of zero or false.
        /// </summary>
        ushort _washingVolume = 100;
        ushort _analysisTime;
        bool _modeFlag;

        /// <summary>
        /// The PropertyOrder values group each step: a flag sits at a multiple of ten and its
        /// settings follow it, so 30 is the solvent wash before the dose and 31 to 33 are its
        /// count, volume and vial.
        /// </summary>
        [DataMember, PropertyDescription("Mode_WashingVolume", "Unit_Percents", false), PropertyOrder(32)]
        public ushort WashingVolume
        {
            get => _washingVolume;
            set 
            { 
                _washingVolume = value; 
                RaisePropertyChanged("WashingVolume"); 
            }
        }
        [DataMember, PropertyDescription("Mode_SolventVialNumber", null, true), PropertyOrder(33)]
        public byte SolventVialNumber
        {
            get => _solventVialNumber;
            set 
            { 
                _solventVialNumber = value;
                RaisePropertyChanged("SolventVialNumber"); 
            }
        }
        [DataMember, PropertyDescription("Mode_VialA", null, false), PropertyOrder(41)]
        public byte VialANumber
        {
            get => _vialANumber;
            set 
            { 
                _vialANumber = value;
                RaisePropertyChanged("VialANumber"); 
            }
        }
        [DataMember, PropertyDescription("Mode_VialB", null, true), PropertyOrder(42)]
        public byte VialBNumber
        {
            get => _vialBNumber;
            set 
            { 
                _vialBNumber = value;
                RaisePropertyChanged("VialBNumber"); 
            }
        }
        [DataMember, PropertyDescription("Mode_EndVolume", "Unit_mL", false), PropertyOrder(43)]
        public float EndVolume
        {
            get => _endVolume;
            set 
            { 
                _endVolume = value;
                RaisePropertyChanged("EndVolume"); 
            }
        }
        [DataMember, PropertyDescription("Mode_DilutionCoefficient", null, false), PropertyOrder(44)]
        public ushort DilutionCoefficient
        {
            get => _dilutionCoefficient;
            set 
            { 
               _dilutionCoefficient = value; 
                RaisePropertyChanged("DilutionCoefficient");
            }
        }
        [DataMember, PropertyDescription("Mode_DerivatizationVolume", "Unit_uL", false), PropertyOrder(51)]
        public float DerivatizationVolume
        {
            get => _derivatizationVolume;
            set 
            { 
                _derivatizationVolume = value; 
                RaisePropertyChanged("DerivatizationVolume"); 
            }
        }
        /// <summary>
        /// Stores the volume, then recomputes AnalysisSampleVolume from the current CheckSampling
        /// flag, so the derived value follows every change of volume.
        /// </summary>
        [DataMember, PropertyDescription("Mode_SampleVolume", "Unit_uL", false), PropertyOrder(61)]
        public float SampleVolume
        {
            get => _sampleVolume;
            set 
            { 
                _sampleVolume = value;
                // For example, with CheckSampling false, setting SampleVolume to 5 leaves
                // AnalysisSampleVolume at 0; with it true, AnalysisSampleVolume becomes 5.
                AnalysisSampleVolume = CheckSampling ? value : 0f;
                RaisePropertyChanged("SampleVolume"); 
            }
        }
        /// <summary>
        /// Derived value kept equal to SampleVolume while sampling is on and to 0 while it is off.
        /// It is not written by Serialize, so after a binary read it comes only from the
        /// SampleVolume and CheckSampling setters.
        /// </summary>
        [DataMember]
        public float AnalysisSampleVolume
        {
            get => _analysisSampleVolume;
            set 
            { 
                _analysisSampleVolume = value;
                RaisePropertyChanged("AnalysisSampleVolume"); 
            }
        }
        [DataMember, PropertyDescription("ReagentVial", null, true), PropertyOrder(52)]
        public byte ReagentVialNumber
        {
            get => _reagentVialNumber;
            set 
            { 
                _reagentVialNumber = value;
                RaisePropertyChanged("ReagentVialNumber");
            }
        }
        [DataMember]
        public byte VialNumber
        {
            get => _vialNumber;
            set 
            { 
                _vialNumber = value;
                RaisePropertyChanged("VialNumber"); 
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(11)]
        public byte WashingPortBeforeDoseNumber
        {
            get => _washingPortBeforeDoseNumber;
            set 
            { 
                _washingPortBeforeDoseNumber = value;
                RaisePropertyChanged("WashingPortBeforeDoseNumber"); 
            }
        }
        /// <summary>
        /// Recomputes AnalysisSampleVolume from the stored SampleVolume. Switching sampling off
        /// sets it to 0 but keeps SampleVolume, so switching it back on restores the earlier
        /// volume.
        /// </summary>
        [DataMember, PropertyDescription("Mode_Sampling", null, false), PropertyOrder(60)]
        public bool CheckSampling
        {
            get => _checkSampling;
            set 
            { 
                _checkSampling = value;
                AnalysisSampleVolume = value ? SampleVolume : 0f;
                RaisePropertyChanged("CheckSampling"); 
            }
        }
        /// <summary>
        /// Enables the wash in the port before the dose; WashingPortBeforeDoseNumber at order 11 is
        /// its count. IsEmptyMethod ignores this flag when preliminary preparation is requested.
        /// </summary>
        [DataMember, PropertyDescription("Mode_WashingInPortBeforeSampling", null, false), PropertyOrder(10)]
        public bool CheckWashingPortBeforeDose
        {
            get => _checkWashingPortBeforeDose;
            set 
            { 
                _checkWashingPortBeforeDose = value; 
                RaisePropertyChanged("CheckWashingPortBeforeDose");
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(21)]
        public byte WashingInjectionPortBeforeDoseNumber
        {
            get => _washingInjectionPortBeforeDoseNumber;
            set 
            { 
                _washingInjectionPortBeforeDoseNumber = value;
                RaisePropertyChanged("WashingInjectionPortBeforeDoseNumber"); 
            }
        }
        [DataMember, PropertyDescription("Mode_InjectionPortWashingBeforeSampling", null, false), PropertyOrder(20)]
        public bool CheckWashingInjectionPortBeforeDose
        {
            get => _checkWashingInjectionPortBeforeDose;
            set 
            {
                _checkWashingInjectionPortBeforeDose = value;
                RaisePropertyChanged("CheckWashingInjectionPortBeforeDose");
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(31)]
        public byte SolventWashingInVialBeforeDoseNumber
        {
            get => _solventWashingInVialBeforeDoseNumber;
            set 
            {
                _solventWashingInVialBeforeDoseNumber = value;
                RaisePropertyChanged("SolventWashingInVialBeforeDoseNumber");
            }
        }
        [DataMember, PropertyDescription("Mode_SolventWashingInVialBeforeSampling", null, false), PropertyOrder(30)]
        public bool CheckSolventWashingInVialBeforeDose
        {
            get => _checkSolventWashingInVialBeforeDose;
            set 
            {
                _checkSolventWashingInVialBeforeDose = value;
                RaisePropertyChanged("CheckSolventWashingInVialBeforeDose"); 
            }
        }
        /// <summary>
        /// Enables the dilution step; VialANumber, VialBNumber, EndVolume and DilutionCoefficient
        /// at orders 41 to 44 are its settings.
        /// </summary>
        [DataMember,  PropertyDescription("Mode_Dilution", null, false), PropertyOrder(40)]
        public bool Dilution
        {
            get => _dilution;
            set 
            { 
                _dilution = value;
                RaisePropertyChanged("Dilution");
            }
        }
        /// <summary>
        /// Enables the derivatization step; DerivatizationVolume and ReagentVialNumber at orders 51
        /// and 52 are its settings.
        /// </summary>
        [DataMember, PropertyDescription("Derivatization", null, false), PropertyOrder(50)]
        public bool Derivatization
        {
            get => _derivatization;
            set 
            { 
                _derivatization = value;
                RaisePropertyChanged("Derivatization"); 
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(71)]
        public byte WashingPortAfterDoseNumber
        {
            get => _washingPortAfterDoseNumber;
            set 
            { 
                _washingPortAfterDoseNumber = value;
                RaisePropertyChanged("WashingPortAfterDoseNumber"); 
            }
        }
        /// <summary>
        /// The three after-dose wash flags at 70, 80 and 90 mirror the before-dose ones at 10, 20
        /// and 30, each with its count one order higher.
        /// </summary>
        [DataMember, PropertyDescription("Mode_WashingInPortAfterSampling", null, false), PropertyOrder(70)]
        public bool CheckWashingPortAfterDose
        {
            get => _checkWashingPortAfterDose;
            set 
            { 
                _checkWashingPortAfterDose = value; 
                RaisePropertyChanged("CheckWashingPortAfterDose"); 
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(81)]
        public byte WashingInjectionPortAfterDoseNumber
        {
            get => _washingInjectionPortAfterDoseNumber;
            set 
            { 
                _washingInjectionPortAfterDoseNumber = value; 
                RaisePropertyChanged("WashingInjectionPortAfterDoseNumber");
            }
        }
        [DataMember, PropertyDescription("Mode_InjectionPortWashingAfterSampling", null, false), PropertyOrder(80)]
        public bool CheckWashingInjectionPortAfterDose
        {
            get => _checkWashingInjectionPortAfterDose;
            set 
            { 
                _checkWashingInjectionPortAfterDose = value; 
                RaisePropertyChanged("CheckWashingInjectionPortAfterDose"); 
            }
        }
        [DataMember, PropertyDescription("Wash_Number", null, false), PropertyOrder(91)]
        public byte SolventWashingInVialAfterDoseNumber
        {
            get => _solventWashingInVialAfterDoseNumber;
            set 
            { 
                _solventWashingInVialAfterDoseNumber = value; 
                RaisePropertyChanged("SolventWashingInVialAfterDoseNumber"); 
            }
        }
        [DataMember, PropertyDescription("Mode_SolventWashingInVialAfterSampling", null, false), PropertyOrder(90)]
        public bool CheckSolventWashingInVialAfterDose
        {
            get => _checkSolventWashingInVialAfterDose;
            set 
            { 
                _checkSolventWashingInVialAfterDose = value;
                RaisePropertyChanged("CheckSolventWashingInVialAfterDose"); 
            }
        }
        /// <summary>
        /// Has no DataMember attribute, so DataContract serialization skips it, but Serialize still
        /// writes it as the last value of the binary layout.
        /// </summary>
        public ushort AnalysisTime
        {
            get => _analysisTime;
            set 
            { 
                _analysisTime = value;
                RaisePropertyChanged("AnalysisTime");
            }
        }
        /// <summary>
        /// Has neither a DataMember attribute nor a place in Serialize, so it is not included in
        /// either persisted form.
        /// </summary>
        public bool ModeFlag
        {
            get => _modeFlag;
            set 
            { 
                _modeFlag = value;
                RaisePropertyChanged("ModeFlag");
            }
        }
        /// <summary>
        /// Returns newValue only when it lies within min and max, both ends included; otherwise it
        /// keeps oldValue. For example, Validation(150, 100, 0, 100) returns 100, and Validation(0,
        /// 7, 0, 100) returns 0.
        /// </summary>
        static ushort Validation(ushort newValue, ushort oldValue, ushort min, ushort max)
        {
            if (newValue < min)
                return oldValue;
            return newValue > max ? oldValue : newValue;
        }
        static byte Validation(byte newValue, byte oldValue, byte min, byte max)
        {
            if (newValue < min)
                return oldValue;
            return newValue > max ? oldValue : newValue;
        }
        /// <summary>
        /// Comparisons with NaN are always false, so a NaN newValue passes both checks and is
        /// returned unchanged.
        /// </summary>
        static float Validation(float newValue, float oldValue, float min, float max)
        {
            if (newValue < min)
                return oldValue;
            return newValue > max ? oldValue : newValue;
        }
        /// <summary>
        /// The NonSerialized field target keeps the delegate and its subscribers out of field-based
        /// serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call makes raising a change safe when nothing has subscribed, such
        /// as during construction or a binary read before binding.
        /// </summary>
        void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Each call gets a getter and a setter, so the same call order serves whichever direction
        /// StreamWrapper handles. The order fixes the layout of the stream, so inserting, removing
        /// or reordering a call changes the layout, and data stored in the old layout would then be
        /// read into the wrong properties.
        /// </summary>
        public void Serialize(StreamWrapper stream) 
        {
            // The three before-dose wash flags come first, then their three counts, then the
            // washing volume and solvent vial.
            stream.AsBool(() => CheckWashingPortBeforeDose, val => CheckWashingPortBeforeDose = val);
            stream.AsBool(() => CheckWashingInjectionPortBeforeDose, val => CheckWashingInjectionPortBeforeDose = val);
            stream.AsBool(() => CheckSolventWashingInVialBeforeDose, val => CheckSolventWashingInVialBeforeDose = val);
            stream.AsByte(() => WashingPortBeforeDoseNumber, val => WashingPortBeforeDoseNumber = val);
            stream.AsByte(() => WashingInjectionPortBeforeDoseNumber, val => WashingInjectionPortBeforeDoseNumber = val);
            stream.AsByte(() => SolventWashingInVialBeforeDoseNumber, val => SolventWashingInVialBeforeDoseNumber = val);
            stream.AsUInt16(() => WashingVolume, val => WashingVolume = val);
            stream.AsByte(() => SolventVialNumber, val => SolventVialNumber = val);
            stream.AsByte(() => VialANumber, val => VialANumber = val);
            stream.AsByte(() => VialBNumber, val => VialBNumber = val);
            // The third argument is passed through to StreamWrapper for each float setting; its
            // meaning is defined there.
            stream.AsFloat32(() => EndVolume, val => EndVolume = val, 10);
            stream.AsBool(() => Dilution, val => Dilution = val);
            stream.AsUInt16(() => DilutionCoefficient, val => DilutionCoefficient = val);
            stream.AsFloat32(() => DerivatizationVolume, val => DerivatizationVolume = val, 10);
            stream.AsBool(() => Derivatization, val => Derivatization = val);
            stream.AsByte(() => ReagentVialNumber, val => ReagentVialNumber = val);
            stream.AsByte(() => VialNumber, val => VialNumber = val);
            // SampleVolume is assigned before CheckSampling, but both setters recompute
            // AnalysisSampleVolume, so after both are set it matches the final flag either way.
            stream.AsFloat32(() => SampleVolume, val=> SampleVolume = val, 10);
            stream.AsBool(() => CheckSampling, val => CheckSampling = val);
            stream.AsByte(() => WashingPortAfterDoseNumber, val => WashingPortAfterDoseNumber = val);
            stream.AsByte(() => WashingInjectionPortAfterDoseNumber, val => WashingInjectionPortAfterDoseNumber = val);
            stream.AsByte(() => SolventWashingInVialAfterDoseNumber, val => SolventWashingInVialAfterDoseNumber = val);
            stream.AsBool(() => CheckWashingPortAfterDose, val => CheckWashingPortAfterDose = val);
            stream.AsBool(() => CheckWashingInjectionPortAfterDose, val => CheckWashingInjectionPortAfterDose = val);
            stream.AsBool(() => CheckSolventWashingInVialAfterDose, val => CheckSolventWashingInVialAfterDose = val);
            stream.AsUInt16(() => AnalysisTime, val => AnalysisTime = val);
        }
        /// <summary>
        /// Returns true when no step is enabled. The before-dose washes count only when
        /// preliminaryPreparation is false. For example, if only CheckWashingPortBeforeDose is set,
        /// the result is true when preliminaryPreparation is true and false when it is false.
        /// Sampling, dilution, derivatization and the after-dose washes always count.
        /// </summary>
        public bool IsEmptyMethod(bool preliminaryPreparation)
        {
            return
                !(!preliminaryPreparation && (CheckWashingPortBeforeDose || CheckWashingInjectionPortBeforeDose 
                                              || CheckSolventWashingInVialBeforeDose)) &&
                !CheckSampling && !Dilution && !Derivatization && !CheckSolventWashingInVialAfterDose &&
                !CheckWashingInjectionPortAfterDose && !CheckWashingPortAfterDose;
        }
        /// <summary>
        /// Only the sampling flag decides this, so a method with dilution or washes but no sampling
        /// is not an analysis method.
        /// </summary>
        public bool IsAnalysisMethod()
        {
            return CheckSampling;
        }
    }
    /// <summary>
    /// Named collection type for a list of modes, adding nothing to ObservableCollection, so adding
    /// or removing modes raises collection change notifications.
    /// </summary>
    public class LASModes : ObservableCollection<LASMode>
    {
    }
    /// <summary>
    /// Wraps one speed string so it can be used as a combobox item.
    /// </summary>
    public class ModeSpeed
    {
        public ModeSpeed(string value)
        {
            Value = value;
        }
        public string Value { get; set; }
    }
    /// <summary>
    /// Wraps one reagent vial letter so it can be used as a combobox item.
    /// </summary>
    public class ReagentVialIndexes
    {
        public ReagentVialIndexes(string value)
        {
            Value = value;
        }
        public string Value { get; set; }
    }
}
