/*
 * Builds the DHA calculation settings and provides helpers for octane totals, vapor pressure from
 * boiling point and double-bond equivalents. Each setting is read from the named calculation with
 * a fallback default, then adjusted. Octane sums go into two accumulators that are cleared first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public static partial class Dha
    {
        /// <summary>
        /// Accumulates each peak's research and motor octane contribution, weighted by mass
        /// percent, into the group keyed by its component; for example, octane 90 at 10 mass
        /// percent adds 9.
        /// </summary>
        private static void CalcOctaneNum(IEnumerable<DhaPeakWrapper> peaks, GasOctaneNum octaneNum, GasOctaneNum octaneMotNum,
        bool calcNotIdentified)
        {
            // Clearing first keeps totals from piling up across repeated calls on the same
            // accumulators.
            octaneNum.Reset();
            octaneMotNum.Reset();

            foreach (var peakWrapper in peaks)
            {
                var o = peakWrapper.OctaneNum * peakWrapper.MassPerc / 100;
                var m = peakWrapper.OctaneMotNum * peakWrapper.MassPerc / 100;

                if (peakWrapper.IsComponentAttached)
                {
                    octaneNum[peakWrapper.ComponentGroupStr] += o;
                    octaneMotNum[peakWrapper.ComponentGroupStr] += m;
                }
                else if (calcNotIdentified)
                {
                    // Unnamed unattached peaks go to NoNames, and named ones without component
                    // data go to NoDatas.
                    if (string.IsNullOrEmpty(peakWrapper.Name))
                    {
                        octaneNum[GasOctaneNum.NoNames] += o;
                        octaneMotNum[GasOctaneNum.NoNames] += m;
                    }
                    else
                    {
                        octaneNum[GasOctaneNum.NoDatas] += o;
                        octaneMotNum[GasOctaneNum.NoDatas] += m;
                    }
                }
            }
        }

        public static DhaSettings GetDhaSettings(CombineSettings settings, string calcName)
        {
            var dhaSettings = new DhaSettings
            {
                Tables = CombineBase.GetValue(settings.Calculations, calcName, DhaDetailedReportSections, Resources.CommonReportShowAll),

                OilDensity = CombineBase.GetValue(settings.Calculations, calcName, DhaOilDensityConst, 0.85),
                DetectPartNormalization = CombineBase.GetValue(settings.Calculations, calcName, DhaNormalizationDetectPartConst, false),
                Astm7900 = false,
                CalcOctaneNumberForNotIdentified = CombineBase.GetValue(settings.Calculations, calcName, DhaOctaneNumForUnidentifiedConst, true),
                InternalStandardMassPercentsForEdit = 0,
                IsCnGroupLimitEnabled = CombineBase.GetValue(settings.Calculations, calcName, DhaToGroupCPlusConst, true),
                CnGroupLimit = CombineBase.GetValue(settings.Calculations, calcName, DhaGroupPlusConst, 7),
                K1ForEdit = CombineBase.GetValue(settings.Calculations, calcName, DhaCalibrationFactorConst, 4.5),
                ReportType = CombineBase.GetValue(settings.Calculations, calcName, DhaReportTypeConst, DhaReportType.Detailed),
                Round = CombineBase.GetValue(settings.Calculations, calcName, "CommonRounding", "F3")
            };

            // Any format other than "R" becomes fixed-point by replacing its first character with
            // "F" wherever it occurs, so "N2" becomes "F2" and "F3" is unchanged.
            if (dhaSettings.Round != "R")
            {
                var old = dhaSettings.Round[0].ToString();
                dhaSettings.Round = dhaSettings.Round.Replace(old, "F");
            }

            var detector = CombineBase.GetValue(settings.Calculations, calcName, DetectorConst, DhaDetector.NoFilter);
            // NoFilter maps to a fixed identifier string; other detectors are looked up in
            // resources under "DhaDetector_" plus the enum name.
            dhaSettings.DetectorTypeHereVar =
                detector == DhaDetector.NoFilter ? "{BFD55419-97FA-42E1-B038-476C82552E31}" : Resources.ResourceManager.GetString("DhaDetector_"+detector);
            // Detector-part normalization and ASTM 7900 mode are kept mutually exclusive, and
            // normalization wins when both are set.
            if (dhaSettings.DetectPartNormalization)
            {
                dhaSettings.Astm7900 = false;
            }
            if (dhaSettings.Astm7900)
            {
                dhaSettings.DetectPartNormalization = false;
            }

            return dhaSettings;
        }

        /// <summary>
        /// True when at least one active calculation has an id recognized as DHA.
        /// </summary>
        private static bool IsDhaCalcsExist(this CombineSettings settings)
        {
            return settings.Calculations.Count(c => CombineHelper.IsDha(c.Id) && c.IsActive) > 0;
        }

        /// <summary>
        /// Converts Celsius to Kelvin, evaluates a sixth-degree polynomial in that temperature, and
        /// returns its exponential.
        /// </summary>
        private static double CalcVaporPressure(double boilingPoint)
        {
            var d = boilingPoint + 273.15;

            return Math.Exp(
            8.34075219000144E-16*Math.Pow(d, 6) +
            -2.5368233313227E-12*Math.Pow(d, 5) +
            3.10013311128862E-09*Math.Pow(d, 4) +
            -2.02889046987065E-06*Math.Pow(d, 3) +
            0.00074715534189591*Math.Pow(d, 2) +
            -0.167354730090773*d +
            26.0923223622962);
        }

        /// <summary>
        /// Computes double-bond equivalents as (2C + 2 - H + N) / 2 from atom counts; benzene C6H6
        /// gives (12 + 2 - 6 + 0) / 2 = 4.
        /// </summary>
        private static double CalcDbe(string formula)
        {
            var ci = new ChemFormulaInfo(formula);
            var cc = ci.AtomCount("C");
            var nc = ci.AtomCount("N");
            var hc = ci.AtomCount("H");
            return (2 * cc + 2 - hc + nc) / 2;
        }

        /// <summary>
        /// Readable from anywhere but assignable only inside Dha.
        /// </summary>
        public static ReportObjectDha DhaOutputObject { get; private set; }
    }
}
