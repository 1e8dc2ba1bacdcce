/*
 * Wraps one chromatogram peak together with its channel, chromatogram, the reference component it
 * was matched to (possibly none) and calculation settings. Component-derived properties read the
 * component's typed fields or its Extras text and fall back to NaN, 0, -1 or the not-identified
 * text when the component or value is missing. The CalculatedField properties are plain stored
 * values starting at 0 that this class never computes, and classification properties such as
 * IsNotIdentified map the group text through ToGasGroup.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    [Serializable]
    [DebuggerDisplay("{Name} на {ChannelName} {IsComponentAttached}")]
    public class DhaPeakWrapper
    {

        #region DisplayData



        public int SortNumber { get; set; }

        #endregion



        #region Constructors and Destructors

        /// <summary>
        /// Peak and settings must be non-null: Area is read from the peak's calculation here, and
        /// ComponentCn and ComponentCnStr read the settings. Component and chromatogram may be
        /// null.
        /// </summary>
        public DhaPeakWrapper(Peak peak, Channel channel, Chromatogram.Model.Chromatogram chromatogram, Component component, DhaSettings settings)
        {
            Peak = peak;
            _channel = channel;
            _component = component;
            _settings = settings;
            _chromatogram = chromatogram;
            // Area keeps the calculated area taken at construction and can be changed later
            // without touching the peak.
            Area = Peak.Calculation.Area;
            SumMass = 0;
        }
        #endregion
        

        #region Public Properties


        private readonly Channel _channel;
        private readonly Component _component;
        private readonly DhaSettings _settings;
        private readonly Chromatogram.Model.Chromatogram _chromatogram;

        public bool IsComponentAttached
        {
            get { return _component != null; }
        }


        [Browsable(false)]
        public Peak Peak { get; private set; }

        [Browsable(false)]
        internal Channel Channel
        {
            get { return _channel; }
        }

        [Browsable(false)]
        internal Component Component
        {
            get { return _component; }
        }

        [Browsable(false)]
        internal Chromatogram.Model.Chromatogram Chromatogram
        {
            get { return _chromatogram; }
        }

        public string Name { get { return Peak.Name; }}

        public string ChromatogramNumber
        {
            // Null, not an empty string, when no chromatogram is attached.
            get { return _chromatogram != null ? _chromatogram.Number.ToString() : null; }
        }

        public string ChannelName { get { return _channel.Name; } }

        public double Time
        {
            // NaN when the peak has no points; otherwise the time of its top point.
            get { return Peak.Points != null ? Peak.Points.Top.Time : double.NaN; }
        }


        public double SumMass { get; set; }

        private double _area;
        public double Area
        {
            get { return _area; }
            set
            {
                _area = value;
            }
        }

        /// <summary>
        /// NaN both for a missing component and for a component without a molar mass; the boiling,
        /// pressure and octane properties below follow the same pattern.
        /// </summary>
        public double ComponentMolarMass
        {
            get
            {
                return _component != null ? (_component.MolarMass ?? double.NaN) : double.NaN;
            }
        }

        /// <summary>
        /// Parses Extras text with the invariant culture after turning commas into ".", so "0,7321"
        /// and "0.7321" both give 0.7321, and a comma is never read as a thousands separator:
        /// "1,234" gives 1.234. Null, empty or unparsable text gives NaN.
        /// </summary>
        static double ToDouble(string source)
        {
            if (string.IsNullOrEmpty(source))
                return double.NaN;

            var sep = System.Globalization.CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            source = source.Replace(",", sep);
            double val;
            if (!double.TryParse(source, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                return double.NaN;
            return val;
        }
        static int ToInt(string source)
        {
            if (string.IsNullOrEmpty(source))
                return -1;

            int val;
            if (!int.TryParse(source, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out val))
                return -1;
            return val;
        }

        public double ComponentIndex
        {
            get
            {
                return _component != null ? ToDouble(_component.Extras["Index"]) : double.NaN;
            }
        }

        public double ComponentSensitivity
        {
            get
            {
                return _component != null ? ToDouble(_component.Extras["Sensitivity"]) : double.NaN;
            }
        }

        public double ComponentDensity
        {
            get
            {
                return _component != null ? ToDouble(_component.Extras["Density"]) : double.NaN;
            }
        }

        /// <summary>
        /// Only a null Group entry falls back to Unknowns; an empty entry stays empty.
        /// </summary>
        public string ComponentGroupStr
        {
            get
            {
                return _component != null ? (_component.Extras["Group"] ?? Unknowns) : Unknowns;
            }
        }

        /// <summary>
        /// Plain text equality with Unknowns, so an empty group text is not unknown here, while
        /// IsNotIdentified, going through ToGasGroup, treats it as not identified.
        /// </summary>
        public bool IsUnknown
        {
            get
            {
                return String.Equals(ComponentGroupStr, Unknowns);
            }
        }

        public double ComponentOxygen
        {
            get
            {
                return _component != null ? ToDouble(_component.Extras["Oxygen"]) : double.NaN;
            }
        }

        public double ComponentBoiling
        {
            get
            {
                return _component != null ? (_component.BoilingTemperature ?? double.NaN) : double.NaN;
            }
        }
        public double ComponentPressure
        {
            get
            {
                return _component != null ? (_component.VapourPressure ?? double.NaN) : double.NaN;
            }
        }
        public double ComponentOctaneNum
        {
            get
            {
                return _component != null ? (_component.OctaneNumber ?? double.NaN) : double.NaN;
            }
        }
        public double ComponentOctaneMotNum
        {
            get
            {
                return _component != null ? (_component.OctaneNumberMotor ?? double.NaN) : double.NaN;
            }
        }

        /// <summary>
        /// Carbon number from the component, else from Cn, else 0, capped at CnGroupLimit when the
        /// limit is enabled: with a limit of 12, a source of 14 gives 12.
        /// </summary>
        public int ComponentCn
        {
            get
            {
                var src = (_component != null ? _component.CarbonAtomsNumber ?? 0 : (Cn ?? 0));
                if (!_settings.IsCnGroupLimitEnabled)
                    return src;
                return Math.Min(_settings.CnGroupLimit, src);
            }
        }

        public int RealComponentCn
        {
            get { return _component != null ? _component.CarbonAtomsNumber ?? 0 : (Cn ?? 0); }
        }

        /// <summary>
        /// Appends "+" whenever the capped value equals the limit, so with a limit of 12 both 12
        /// and 14 read "12+".
        /// </summary>
        public string ComponentCnStr
        {
            get { return ComponentCn + (_settings.IsCnGroupLimitEnabled && ComponentCn == _settings.CnGroupLimit ? "+" : ""); }
        }
        
        /// <summary>
        /// 0 with no component, but -1 when the component's entry is empty or unparsable; the
        /// Extras key is itself a resource text.
        /// </summary>
        public int ComponentCycleCn
        {
            get
            {
                return _component != null ? ToInt(_component.Extras[Properties.Resources.DhaPeakWrapper_ComponentCycleCn]) : 0;
            }
        }

        /// <summary>
        /// Carbon number used only when no component is attached.
        /// </summary>
        [Browsable(false)]
        internal int? Cn { get; set; }


        /// <summary>
        /// Static and shared by every wrapper, read on each call by ComponentGroupStr and
        /// IsUnknown.
        /// </summary>
        public static string Unknowns = Properties.Resources.DhaNotIdentified;

        public bool IsCalced { get; set; }

        /// <summary>
        /// Stored results that start at 0 and are not computed in this class; DhaAveragePeakWrapper
        /// sets five of them as averages.
        /// </summary>
        [CalculatedField]
        public double LineIndex { get; set; }
        [CalculatedField]
        public double LogIndex { get; set; }
        [CalculatedField]
        public double Density { get; set; }
        [CalculatedField]
        public double Pressure { get; set; }
        [CalculatedField]
        public double OctaneNum { get; set; }
        [CalculatedField]
        public double OctaneMotNum { get; set; }
        [CalculatedField]
        public double MassPerc { get; set; }
        [CalculatedField]
        public double MassPercASTM { get; set; }
        [CalculatedField]
        public double MolarPercASTM { get; set; }
        [CalculatedField]
        public double VolumePerc { get; set; }
        [CalculatedField]
        public double MolarPerc { get; set; }
        [CalculatedField]
        public double MolarMass { get; set; }
        [CalculatedField]
        public double Sensitivity { get; set; }
        [CalculatedField]
        public double Boiling { get; set; }

        public bool IsUnique { get; set; }

        public bool IsNotIdentified
        {
            get { return this.ComponentGroupStr.ToGasGroup() == GasGroup.GrUnknowns; }
        }

        /// <summary>
        /// True only for a not-identified peak whose mass, molar or volume percent is strictly
        /// above 0.1; exactly 0.1 does not count, nor does NaN.
        /// </summary>
        public bool IsNotIdentifiedWithHighConcentration
        {
            get
            {
                return IsNotIdentified && (MassPerc > 0.1 || MolarPerc > 0.1 || VolumePerc > 0.1);
            }
        }

        #endregion
    }
}
