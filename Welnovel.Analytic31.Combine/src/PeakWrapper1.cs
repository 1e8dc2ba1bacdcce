/*
 * Wraps one permanent peak with the values the calibration and convergence checks use: parallel
 * peaks from other chromatograms, reference component data, calibration coefficients, range
 * results written by RangeTable and RelativeCoeffAcceptability, and uncertainty figures. The
 * average concentration is taken over CalculationPeaks. Report strings round concentrations to as
 * many decimals as the rounded uncertainty shows. The unsaturation flag comes from the component's
 * formula and is cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.ReportHelper;
using Byte = System.Byte;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class PeakWrapper1
    {
        /// <summary>
        /// Starts as NaN, so a coefficient that was never assigned reads as NaN rather than zero.
        /// </summary>
        double _rk = double.NaN;
        /// <summary>
        /// Null until IsUnsaturated is first read, then holds that result, so later changes to
        /// Component are not picked up.
        /// </summary>
        bool? _isUnsaturated;
        public bool GetStandard { get; set; }
        public string Name
        {
            get { return Peak.Name; }
        }

        public string Standard
        {
            get { return Peak.Standard; }
        }



        public double Kcp { get; set; }


        /// <summary>
        /// Калибровочный коэффициент в абсолютных величинах
        /// </summary>
        public double Rk
        {
            get { return _rk; }
            set { _rk = value; }
        }

        /// <summary>
        /// Минимальный калибровочный коэффициент в калибровочных хроматограммах
        /// </summary>
        public double Rkmin { get; set; }

        /// <summary>
        /// Максимальный калибровочный коэффициент в калибровочных хроматограммах
        /// </summary>
        public double Rkmax { get; set; }

        /// <summary>
        /// Set by the factory from a lookup by peak name with a fallback to the group; it may be
        /// null.
        /// </summary>
        public Welnovel.Reference.Component Component { get; set; }
        public ChannelWrapper1 Channel { get; set; }

        [Browsable(false)]
        internal Peak Peak { get; set; }

        /// <summary>
        /// Соотвествует невзвешенной, нелогарифмированной, еще не округленной концентрации
        /// </summary>
        public double Concentration
        {
            get
            {
                // This peak's own calculated concentration, not the average over its parallel
                // peaks.
                return Peak.Calculation.Concentration.Value;
            }
        }

        public double AverageConcentration
        {
            get
            {
                // An empty set gives NaN instead of the exception Average throws on an empty
                // sequence.
                if (CalculationPeaks.Count == 0) return double.NaN;

                return CalculationPeaks.Average(p => p.Peak.Calculation.Concentration.Value);
            }
        }

        [Browsable(false)]
        internal ICollection<PeakCollection> CalibrationPeaks { get; set; }

        public bool HasCalibration
        {
            // Needs CalibrationPeaks to be assigned; WrappersFactory sets it.
            get { return CalibrationPeaks
                .Any(); }
        }

       
        [Browsable(false)]
        internal ICollection<PeakCollection> CalculationPeaks { get; set; }

        /// <summary>
        /// Удовлетворительность 
        /// </summary>
        public bool IsCalibrationAcceptable { get; set; }

        /// <summary>
        /// Норматив для 
        /// </summary>
        public double RkNormative { get; set; }


        #region Range
        /// <summary>
        /// Сходимость (Норматив для разницы средних содержаний)
        /// </summary>
         public double Rx { get; set;}

        /// <summary>
        /// Минимальное значение в выборке из хроматограмм
        /// </summary>
        public double Rxmin { get; set; }
        /// <summary>
        /// Максимальное значение в выборке из хроматограмм
        /// </summary>
        public double Rxmax { get; set; }

        /// <summary>
        /// Вывод способности 
        /// </summary>
        public bool IsRxNormal { get; set; }

        /// <summary>
        /// Норматив для разницы в серии
        /// </summary>
        public double RxNormative { get; set; }
        #endregion

        #region Relative

        /// <summary>
        /// Расширенная неопределенность (Cумма процета соосздания 
        /// стандарта и повторяемости массовой доли)
        /// </summary>
        public double Uncertainty { get; set; }

        /// <summary>
        /// Молярная концентрация
        /// </summary>
        public double MolarConcentration { get; set; }


        /// <summary>
        /// Молярная неопределенность
        /// </summary>
        public double MolarUncertainty { get; set; }

        #endregion

        //округление концентрации
        public double MassConcentrationRounded
        {
            get
            {
                return AverageConcentration.Round(2);
            }
        }


        //окружение концентрации согласно окургулению неопределенности
        public string MassConcentrationRoundedForReport
        {
            get
            {
                // At least one decimal is kept: if the rounded uncertainty prints as 0.12, a
                // concentration of 12.3456 becomes 12.35; if it prints with no decimals, one
                // decimal is still used.
                var digits = Math.Max(GetDigitsCountAfterPoint(Uncertainty.Round(2)),1);
                var r = Math.Round(AverageConcentration, digits);
                return r.Round("F" + digits);
            }
        }

        /// <summary>
        /// Unlike the mass variant, there is no minimum of one digit. This rounds
        /// MolarConcentration.
        /// </summary>
        public string MolarConcentrationRoundedForReport
        {
            get
            {
                // If the rounded molar uncertainty prints as 0.5, digits is 1 and 3.456 becomes
                // 3.5.
                var digits = GetDigitsCountAfterPoint(MolarUncertainty.Round(2));
                var r = Math.Round(MolarConcentration, digits);
                return r.Round("F" + digits);
            }
        }

        /// <summary>
        /// Окурглениые значения молярной концентрации
        /// </summary>
        public double MolarConcentrationRounded
        {
            get
            {

                return MolarConcentration.Round(2);
            }
        }

        public int MolarConcentrationRoundDigits
        {
            get
            {
                return GetDigitsCountAfterPoint(MolarUncertainty.Round(2));
            }
        }

        public int MassConcentrationRoundDigits
        {
            get
            {
                return GetDigitsCountAfterPoint(Uncertainty.Round(2));
            }
        }

        /// <summary>
        /// Counts decimals in the current-culture text: 0.25 splits at the culture's separator into
        /// two parts, giving 2. A whole number, or any text without that separator such as exponent
        /// form, gives one part and 0.
        /// </summary>
        private int GetDigitsCountAfterPoint(double source)
        {
            var strVals = source.ToString(CultureInfo.CurrentCulture)
                .Split(new[] { CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator },
                StringSplitOptions.RemoveEmptyEntries);
           
            if(strVals.Length !=2) return 0;

            return strVals[1].Length;
        }


        public double MolarMass
        {
            get
            {
                
                // An unknown mass comes out as NaN rather than zero, both with no component and
                // with no molar mass.
                if (Component != null)
                {
                    if (Component.MolarMass == null)
                        return double.NaN;
                    return Component.MolarMass.GetValueOrDefault();

                }
                return double.NaN;

            }
        }

        /// <summary>
        /// True only for a formula of carbon and hydrogen alone with fewer hydrogens than 2C+2:
        /// C2H4 has 4 &lt; 6 and counts, C2H6 has 6 and does not. Null components and formulas with
        /// other elements give false.
        /// </summary>
        private static bool IsUnsaturatedComponent(Welnovel.Reference.Component component)
        {
            if (component == null) return false;

            var foumula = FormulaParser.Parse(component.Formula, PeriodicTable.Instance);

            if (foumula.Keys.Any(k => string.Equals(k, "H", StringComparison.InvariantCultureIgnoreCase) == false
              && string.Equals(k, "C", StringComparison.InvariantCultureIgnoreCase) == false))
                return false;

            int h;
            if (foumula.TryGetValue("H", out h) == false) return false;
            int c;
            if (foumula.TryGetValue("C", out c) == false) return false;

            return h < (2 * c) + 2;
        }

        public bool IsUnsaturated
        {
            get
            {
                return (_isUnsaturated ?? (_isUnsaturated = IsUnsaturatedComponent(Component))).GetValueOrDefault();
            }
        }


    }
}
