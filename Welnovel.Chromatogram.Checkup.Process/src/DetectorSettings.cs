/*
 * Holds the settings of one detector in a checkup, grouped by detector kind: thermal conductivity,
 * flame ionization and electron capture. It also holds the noise settings and the limit
 * calculation options. Pressure units, instrument type and document are not stored here. They are
 * read from the CommonSettings that DetectorsSettings assigns, and fall back to defaults while
 * none is assigned. The setters clamp the division values, and choosing a CalcLimitsMode also
 * picks a matching ConcentrationUnit. The Update methods only raise change notifications, so that
 * views refresh after edits made in CommonSettings.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Reference.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class DetectorSettings : NotifyPropertyChanged, ISettingsItem
    {
        #region Базовые

        CommonSettings _commonSettings;
        /// <summary>
        /// This link is hidden from property grids and left out of XML, so deserialization does not
        /// restore it. Assigning it names the four derived properties, so that their views refresh.
        /// </summary>
        [Browsable(false), XmlIgnore]
        internal CommonSettings CommonSettings
        {
            get { return _commonSettings; }
            set { SetProperty(ref _commonSettings, value, "PressureView", "PressureUnits", "InstrumentType", "Document"); }
        }

        /// <summary>
        /// Starts with the embedded reference names resource string.
        /// </summary>
        string _referenceName = Properties.Resources.Reference_EmbeddedReferenceNames;
        public string ReferenceName { get { return _referenceName; } set { SetProperty(ref _referenceName, value); } }

        string _name;
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }

        string _serialNumber;
        public string SerialNumber { get { return _serialNumber; } set { SetProperty(ref _serialNumber, value); } }

        /// <summary>
        /// Not serialized per detector: reads and writes go to the shared CommonSettings, so every
        /// detector linked to it sees one document. With no link it reads null and ignores writes.
        /// </summary>
        [XmlIgnore]
        public string Document
        {
            get { return CommonSettings != null ? CommonSettings.Document : null; }
            set { if (CommonSettings != null) CommonSettings.Document = value; }
        }

        string _modification;
        public string Modification { get { return _modification; } set { SetProperty(ref _modification, value); } }

        string _chromatogramsForCalc;
        public string ChromatogramsForCalc { 
            get { return _chromatogramsForCalc; } 
            set
            {
                SetProperty(ref _chromatogramsForCalc, value);
            }
        }

        string _chromatogramsForSignalChangeCalc;
        public string ChromatogramsForSignalChangeCalc {
            get { return _chromatogramsForSignalChangeCalc; }
            set
            {
                SetProperty(ref _chromatogramsForSignalChangeCalc, value);
            }
        }

        bool _calcAnalysisSensivity;
        public bool CalcAnalysisSensivity { get { return _calcAnalysisSensivity; } set { SetProperty(ref _calcAnalysisSensivity, value); } }

        bool _calcSignalChange;
        public bool CalcSignalChange { get { return _calcSignalChange; } set { SetProperty(ref _calcSignalChange, value); } }

        bool _calcAnormals;
        public bool CalcAnormals { get { return _calcAnormals; } set { SetProperty(ref _calcAnormals, value); } }

        #endregion

        #region Шумы

        NewNoiseSettings _noiseSettings = new NewNoiseSettings();
        public NewNoiseSettings NoiseSettings { get { return _noiseSettings; } set { SetProperty(ref _noiseSettings, value); } }

        #endregion

        #region Детектор по теплопроводности
        double _division;
        public double Division
        {
            get { return _division; }
            set
            {
                // Negative input is clamped to zero, so -3 is stored as 0.
                if (value < 0) 
                    value = 0;
                SetProperty(ref _division, value);
            }
        }

        string _baseLineChromatogram;
        public string BaseLineChromatogram { get { return _baseLineChromatogram; } set { SetProperty(ref _baseLineChromatogram, value); } }

        bool _loadLastBaseLine;
        public bool LoadLastBaseLine { get { return _loadLastBaseLine; } set { SetProperty(ref _loadLastBaseLine, value); } }

        double _divisionCoefficient;
        public double DivisionCoefficient
        {
            get { return _divisionCoefficient; }
            set
            {
                // Zero or negative input becomes 1, so -0.5 is stored as 1. The clamp runs only on
                // assignment, and the field starts at 0.
                if (value <= 0) 
                    value = 1;
                SetProperty(ref _divisionCoefficient, value);
            }
        }
        #endregion

        #region Детектор по ионизации в пламени

        double _gasFlow;
        public double GasFlow { get { return _gasFlow; } set { SetProperty(ref _gasFlow, value); } }

        double _temperature;
        public double Temperature { get { return _temperature; } set { SetProperty(ref _temperature, value); } }

        double _pressure;
        public double Pressure { 
            get { 
                return _pressure; 
            } 
            set 
            { 
                // Also names PressureView, which is derived from this stored value.
                SetProperty(ref _pressure, value, "Pressure", "PressureView"); 
            } }

        [XmlIgnore]
        public double PressureView
        {
            get 
            {
                // Returns NaN when no CommonSettings is linked, because the display unit is then
                // unknown.
                if (CommonSettings != null)
                {
                    if (CommonSettings.PressureUnits == PressureUnits.KPa)
                        return Pressure;
                    return Pressure.ToMmHgSt();
                }
                return double.NaN;
            }
            set
            {
                // Needs CommonSettings to be assigned, because its PressureUnits is read here
                // without a null check. Input in a unit other than KPa is converted with TokPa
                // before it is stored.
                Pressure = CommonSettings.PressureUnits == PressureUnits.KPa ? 
                    value : value.TokPa();
            }
        }
        #endregion

        #region Детектор по электронному захвату

        bool _isColumnCapillary;
        public bool IsColumnCapillary { get { return _isColumnCapillary; } set { SetProperty(ref _isColumnCapillary, value); } }

        String _column;
        public String Column { get { return _column; } set { SetProperty(ref _column, value); } }

        bool _isInjectedWithAutosampler;
        public bool IsInjectedWithAutosampler { get { return _isInjectedWithAutosampler; } set { SetProperty(ref _isInjectedWithAutosampler, value); } }

        double _volume;
        public double Volume { get { return _volume; } set { SetProperty(ref _volume, value); } }

        double _flowSpeed;
        public double FlowSpeed { get { return _flowSpeed; } set { SetProperty(ref _flowSpeed, value); } }

        string _leadingComponent;
        public string LeadingComponent { get { return _leadingComponent; } set { SetProperty(ref _leadingComponent, value); } }

        #endregion

        /// <summary>
        /// Defaults to ob, the same unit that VolumePercents selects.
        /// </summary>
        ConcentrationUnits _concentrationUnit = ConcentrationUnits.ob;
        public ConcentrationUnits ConcentrationUnit { get { return _concentrationUnit; } set { SetProperty(ref _concentrationUnit, value); } }


        CalcLimitsMode _calcLimitsMode;
        public CalcLimitsMode CalcLimitsMode
        {
            get { return _calcLimitsMode; }
            set
            {
                // Also names CalcLimits, because that property is derived from the mode.
                SetProperty(ref _calcLimitsMode, value, "CalcLimitsMode", "CalcLimits");

                // Standard and Hplc select mgml, VolumePercents selects ob, and NotCalc keeps the
                // current unit. Any other value throws ArgumentOutOfRangeException.
                switch (value)
                {
                    case CalcLimitsMode.Standard:
                        ConcentrationUnit = ConcentrationUnits.mgml;
                        break;
                    case CalcLimitsMode.VolumePercents:
                        ConcentrationUnit = ConcentrationUnits.ob;
                        break;
                    case CalcLimitsMode.Hplc:
                        ConcentrationUnit = ConcentrationUnits.mgml;
                        break;
                    case CalcLimitsMode.NotCalc:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// True for every mode except NotCalc.
        /// </summary>
        public bool CalcLimits
        {
            get
            {
                return CalcLimitsMode != CalcLimitsMode.NotCalc;
            }
        }

        public PressureUnits PressureUnits
        {
            // Reads as KPa while no CommonSettings is linked.
            get { return CommonSettings != null ? CommonSettings.PressureUnits : PressureUnits.KPa; }
        }

        public string InstrumentType
        {
            get { return CommonSettings != null ? CommonSettings.InstrumentType : null; }
        }

        /// <summary>
        /// Raises PressureView so that the display follows a unit change made in CommonSettings.
        /// Always returns true.
        /// </summary>
        public bool UpdatePressure()
        {
            RaisePropertyChanged("PressureView");
            return true;
        }

        /// <summary>
        /// Refreshes the InstrumentType taken from CommonSettings. Always returns true.
        /// </summary>
        public bool UpdateInstrumentType()
        {
            RaisePropertyChanged("InstrumentType");
            return true;
        }

        /// <summary>
        /// Refreshes the Document shown from CommonSettings. Always returns true.
        /// </summary>
        public bool UpdateDocument()
        {
            RaisePropertyChanged("Document");
            return true;
        }
    }
}
