/*
 * Averages gas-component concentrations measured on several chromatograms and normalises them,
 * then converts them between molar, mass and volume fractions. It also builds correlation matrices
 * and computes molar mass, combustion heats, densities, relative density and Wobbe indices, each
 * with an uncertainty. Data moves through PeakWrapper fields and Gost31369Settings. CalcConc2
 * fills Conc2, NormalizationInputConc turns Conc and Conc2 into fractions of settings.ConcType,
 * and GetMassVolumeConc or GetMolarMassVolumeConc derives the other fraction kinds.
 * CalcCorellationMatrixComponents stores settings.Rxx, and SetComponents reads ConcMolar2 into
 * component records and stores settings.Rmm. CalcPhysicalParameters returns a two-element result
 * whose deltas CalcUncertaintyPhysicalParameters fills, and since each method reads fields the
 * earlier ones wrote, this order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Holds no instance state: every member is static or const, and all results are written into
    /// the passed peaks, the settings or the returned arrays.
    /// </summary>
    public class Gost31369_2021ex
    {
        /// <summary>
        /// Passed as the source id to the peak and molar-mass lookups in SetComponents, while the
        /// conversion methods take their id as a parameter instead.
        /// </summary>
        public const string Id = "Gost31369_2021";
        /// <summary>
        /// ConcType is compared with these three strings by ordinal equality. Any other value makes
        /// the normalisation and conversion methods skip every branch, leaving the fraction fields
        /// as they were.
        /// </summary>
        public const string Molar = "Molar";
        public const string Mass = "Mass";
        public const string Volume = "Volume";
        private const string StandardPressure = "Gost31369StandardPressure";
        private const string ParamsRounding = "Gost31369ParamsRounding";
        private const string ConfidenceProbability = "CommonConfidenceProbability";
        private const string Gost31369CorrelationMatrixKey = "Gost31369CorrelationMatrix";
        private const string AdditionalCalcs = "Gost31369AdditionalCalcs";
        private const string Atoms = "Atoms";
        private const string Constants = "Constants";
        private const string Enthalpy = "Enthalpy";
        private const string Mair = "Mair";

        private const string None = "None";
        private const string Calorie = "Calorie";
        private const string Kwh = "Kwh";
        private const string English = "English";

        private const string MolarMass = "MolarMass";
        private const string CombustionHeatMolar = "CombustionHeatMolar";
        private const string CombustionHeatMass = "CombustionHeatMass";
        private const string CombustionHeatVolume = "CombustionHeatVolume";
        private const string Wobbe = "Wobbe";
        private const string DensityAbs = "DensityAbs";

        /// <summary>
        /// Converts SI heats to the English unit by dividing by a fixed factor per quantity.
        /// Unknown units return the value unchanged.
        /// </summary>
        public static double Convert(double value, ConvertUnits unit)
        {
            switch (unit)
            {
                case ConvertUnits.None:
                    return value;

                // Molar and mass heats share the same divisor, so 1 becomes about 429.9 for both,
                // while the volume divisor turns 37.2589 into 1000.
                case ConvertUnits.CombustionHeatMolarSi2Eng:
                    return value / 2.326e-3;

                case ConvertUnits.CombustionHeatMassSi2Eng:
                    return value / 2.326e-3;

                case ConvertUnits.CombustionHeatVolumeSi2Eng:
                    return value / 37.2589e-3;

                // Any enum value not listed here is passed through unchanged, just like None.
                default:
                    return value;
            }
        }

        /// <summary>
        /// Gives the compress factor of one component at the given pressure and temperature. The
        /// conversion methods call it for every peak to weight fractions by Z.
        /// </summary>
        public static double CalcCompressFactor(PeakWrapper peak, double pressure, double temperature, string id)
        {
            // The summation factor is squared for the non-ideality term. A negative factor takes
            // its term from the component's own compress factor instead, as 1 - Z.
            var sfResult = peak.SumFactor(id, temperature).Value;
            var resAbs = Math.Pow(sfResult, 2);
            if (sfResult < 0)
            {
                // With this branch the result equals the component's own factor when pressure is
                // 101.325, since 1 - (1 - Z) = Z, and it moves linearly with pressure otherwise.
                var compressFact = peak.CompressFactor(id, temperature).Value;
                resAbs = 1 - compressFact;
            }
            // Z = 1 - (p / 101.325) * term. For example, at p = 101.325 and term 0.0025, Z =
            // 0.9975.
            return 1.0 - pressure / 101.325 * resAbs;
        }

        /// <summary>
        /// For each component name, combines that component's concentrations from the different
        /// chromatograms into one value with a combined delta, stored as Conc2 on every
        /// contributing peak. Peaks of that name with Conc zero or below keep whatever Conc2 they
        /// already had.
        /// </summary>
        public static void CalcConc2(List<PeakWrapper> allPeaks)
        {
            var groupNames = from p in allPeaks group p by p.Name;
            foreach (var group in groupNames)
            {
                // The filtered query is deferred, so Any, Sum, Count and the loop below each
                // rescan allPeaks; the list must not change while this runs.
                var peaks = allPeaks.Where(p => p.Name == group.Key && (p.Conc.Value > 0));
                if (!peaks.Any())
                {
                    continue;
                }
                // Plain mean of the positive concentrations across chromatograms. Peaks with zero
                // or negative concentration are excluded from both the mean and the count.
                var sumX = peaks.Sum(p => p.Conc.Value) / peaks.Count();
                // Inverse-variance sum. The combined delta is sqrt(n / Σ1/u²); for n = 2 with u =
                // 0.1 and 0.2, that is sqrt(2/125) ≈ 0.126. A zero delta makes this sum infinite
                // and the delta zero.
                var sumS = peaks.Sum(p => 1 / Math.Pow(p.Conc.Delta, 2));

                // Example: concentrations 1.0 and 1.2 with deltas 0.1 and 0.2 give Value 1.1 and
                // Delta ≈ 0.126.
                var paramDelta = new DeltaValue
                {
                    Value = sumX,
                    Delta = Math.Sqrt(peaks.Count() / sumS)
                };
                foreach (var peak in peaks)
                {
                    // Every contributing peak gets the same DeltaValue instance, so editing one
                    // peak's Conc2 changes them all.
                    peak.Conc2 = paramDelta;
                }
            }
        }

        /// <summary>
        /// Writes two sets of fractions of the kind named by settings.ConcType. The plain set comes
        /// from each chromatogram's own Conc values, normalised per chromatogram. The set with
        /// suffix 2 comes from the averaged Conc2 values, normalised over one peak per component
        /// name. CalcConc2 must have run first, since Conc2 is read here, and with
        /// useSettingsUnitType false the inputs are treated as fractions whatever ConcUnit says.
        /// </summary>
        public static void NormalizationInputConc(List<PeakWrapper> allPeaks, Gost31369Settings settings, bool useSettingsUnitType = true)
        {
            var type = settings.ConcType;
            var isPercents = useSettingsUnitType ? settings.ConcUnit == Gost31369ConcUnit.Percents : false;
            // sumX2 and sumS2 hold the averaged values and squared deltas summed once per name.
            // Every chromatogram in the loop below shares them.
            double sumX2 = 0, sumS2 = 0;
            var groupNames = from p in allPeaks group p by p.Name;
            foreach (var group in groupNames)
            {
                // Only one peak per name feeds the sum, since the Conc2 values are identical
                // across chromatograms after CalcConc2.
                var peak = allPeaks.FirstOrDefault(p => p.Name == group.Key && (p.Conc2.Value > 0));
                if (peak != null)
                {
                    sumX2 += peak.Conc2.Value;
                    sumS2 += Math.Pow(peak.Conc2.Delta, 2);
                }
            }

            // The factor 0.01 turns percents into fractions. Without normalisation values are
            // multiplied by it; with normalisation it cancels out of both the value and the delta
            // formula.
            var paramFactor = isPercents ? 0.01 : 1d;
            // Normalisation happens only when the sum, in fractions, differs from 1 by more than
            // 1e-6. Otherwise values are just scaled from percents.
            var isMolarNormalization = !(sumX2 * paramFactor).IsEqual(1.0, 1e-6);

            var peaksAndConc2Groups = from p in allPeaks group p by p.ChromId;
            foreach (var group in peaksAndConc2Groups)
            {
                var peaks = allPeaks.Where(p => p.ChromId == group.Key);
                // Unlike the Conc2 total above, this per-chromatogram total sums every peak's
                // Conc, including zero and negative ones.
                var sumX = peaks.Sum(p => p.Conc.Value);
                var sumS = peaks.Sum(p => Math.Pow(p.Conc.Delta, 2));
                // Decided per chromatogram: percents summing to 99.5 give 0.995 and are divided by
                // their sum, while a sum of exactly 100 percent is only scaled by 0.01.
                var isMolarNormalization2 = !(sumX * paramFactor).IsEqual(1.0, 1e-6);
                foreach (var peak in peaks)
                {
                    // Only the field of the configured kind is written here. The other two kinds
                    // are derived later by GetMassVolumeConc or GetMolarMassVolumeConc.
                    if (type == Mass)
                    {
                        // The delta below is the first-order uncertainty of x/Σx. The -2x/Σx term
                        // removes the peak's own share counted again inside sumS.
                        peak.ConcMass = isMolarNormalization2 ? peak.Conc.Value / sumX : peak.Conc.Value * paramFactor;
                        // Example with paramFactor 1: Conc 40 with delta 1, sumX 80 and sumS 2
                        // give (0·1 + 0.25·2) / 6400 under the root, so the fraction 0.5 has delta
                        // ≈ 0.00884.
                        peak.ConcMass.Delta = isMolarNormalization2
                            ? Math.Sqrt(((1 - 2 * peak.Conc.Value / sumX) * Math.Pow(peak.Conc.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc.Value / sumX, 2) * sumS * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX * paramFactor, 2))
                            : paramFactor * peak.Conc.Delta;

                        // Peaks whose Conc2 was not positive are left out of sumX2 but still
                        // receive Conc2 / sumX2 here.
                        peak.ConcMass2 = isMolarNormalization ? peak.Conc2.Value / sumX2 : peak.Conc2.Value * paramFactor;
                        peak.ConcMass2.Delta = isMolarNormalization
                            ? Math.Sqrt(((1 - 2 * peak.Conc2.Value / sumX2) * Math.Pow(peak.Conc2.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc2.Value / sumX2, 2) * sumS2 * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX2 * paramFactor, 2))
                            : paramFactor * peak.Conc2.Delta;
                    }
                    else if (type == Molar)
                    {
                        // Same formulas as the mass branch, written to the molar fields.
                        peak.ConcMolar = isMolarNormalization2 ? peak.Conc.Value / sumX : peak.Conc.Value * paramFactor;
                        peak.ConcMolar.Delta = isMolarNormalization2
                            ? Math.Sqrt(((1 - 2 * peak.Conc.Value / sumX) * Math.Pow(peak.Conc.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc.Value / sumX, 2) * sumS * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX * paramFactor, 2))
                            : paramFactor * peak.Conc.Delta;

                        peak.ConcMolar2 = isMolarNormalization ? peak.Conc2.Value / sumX2 : peak.Conc2.Value * paramFactor;
                        peak.ConcMolar2.Delta = isMolarNormalization
                            ? Math.Sqrt(((1 - 2 * peak.Conc2.Value / sumX2) * Math.Pow(peak.Conc2.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc2.Value / sumX2, 2) * sumS2 * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX2 * paramFactor, 2))
                            : paramFactor * peak.Conc2.Delta;
                    }
                    else if (type == Volume)
                    {
                        // Same formulas again, written to the volume fields.
                        peak.ConcVolume = isMolarNormalization2 ? peak.Conc.Value / sumX : peak.Conc.Value * paramFactor;
                        peak.ConcVolume.Delta = isMolarNormalization2
                            ? Math.Sqrt(((1 - 2 * peak.Conc.Value / sumX) * Math.Pow(peak.Conc.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc.Value / sumX, 2) * sumS * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX * paramFactor, 2))
                            : paramFactor * peak.Conc.Delta;

                        peak.ConcVolume2 = isMolarNormalization ? peak.Conc2.Value / sumX2 : peak.Conc2.Value * paramFactor;
                        peak.ConcVolume2.Delta = isMolarNormalization
                            ? Math.Sqrt(((1 - 2 * peak.Conc2.Value / sumX2) * Math.Pow(peak.Conc2.Delta * paramFactor, 2) +
                                         Math.Pow(peak.Conc2.Value / sumX2, 2) * sumS2 * Math.Pow(paramFactor, 2)) /
                                        Math.Pow(sumX2 * paramFactor, 2))
                            : paramFactor * peak.Conc2.Delta;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the volume fraction when the configured kind is mass, the mass and volume
        /// fractions when it is molar, and the mass fraction when it is volume; molar fractions are
        /// never derived here. Name-level totals are built first for the suffix-2 values. Each
        /// chromatogram then gets its own totals and conversions. It reads the fields
        /// NormalizationInputConc wrote.
        /// </summary>
        public static void GetMassVolumeConc(List<PeakWrapper> allPeaks, Gost31369Settings settings, string id)
        {
            var group = from p in allPeaks group p by p.ChromId;
            string type = settings.ConcType;
            double temperature = settings.MeteringTemperature;
            double pressure = settings.Pressure;
            double sumXmm2 = 0, sumXcf2 = 0, sumXvol2 = 0, sumXmas2 = 0;

            var groupNames = from p in allPeaks group p by p.Name;
            foreach (var nameGroup in groupNames)
            {
                // Same selection as NormalizationInputConc: the first peak of each name with
                // positive Conc2 stands for that component.
                var component = allPeaks.FirstOrDefault(p => p.Name == nameGroup.Key && (p.Conc2.Value > 0));
                if (component == null)
                {
                    continue;
                }
                // mm1 and cf are the conversion weights. Molar to mass uses x·M, molar to volume
                // uses x·Z, and mass and volume convert into each other through M/Z.
                double mm1 = component.MolarMass(id, 0);
                double cf = CalcCompressFactor(component, pressure, temperature, id);
                if (type == Mass)
                {
                    // The second-pass totals use one peak per name, matching the averaged
                    // Conc2-based fractions. The per-chromatogram totals are computed separately
                    // below.
                    sumXmas2 += component.ConcMass2.Value * cf / mm1;
                }
                else if (type == Molar)
                {
                    // Example: molar fractions 0.9 and 0.1 with molar masses 16 and 30 give
                    // sumXmm2 = 17.4, so the first mass fraction is 14.4 / 17.4 ≈ 0.828.
                    sumXmm2 += component.ConcMolar2.Value * mm1;
                    sumXcf2 += component.ConcMolar2.Value * cf;
                }
                else if (type == Volume)
                {
                    // Volume fractions convert to mass through x·M/Z, so the total carries the
                    // same weight.
                    sumXvol2 += component.ConcVolume2.Value * mm1 / cf;
                }
            }

            foreach (var chromIdGroup in group)
            {
                var peaks = allPeaks.Where(p => p.ChromId == chromIdGroup.Key);
                double sumXmm = 0, sumXvol = 0, sumXcf = 0, sumXmas = 0;

                // These per-chromatogram totals include every peak of the chromatogram, without
                // the positive-Conc2 filter used for the name-level totals.
                foreach (var component in peaks)
                {
                    double mm1 = component.MolarMass(id, 0);
                    double cf = CalcCompressFactor(component, pressure, temperature, id);
                    if (type == Mass)
                    {
                        sumXmas += component.ConcMass.Value * cf / mm1;
                    }
                    else if (type == Molar)
                    {
                        sumXmm += component.ConcMolar.Value * mm1;
                        sumXcf += component.ConcMolar.Value * cf;
                    }
                    else if (type == Volume)
                    {
                        sumXvol += component.ConcVolume.Value * mm1 / cf;
                    }
                }

                // A second pass is needed because each converted fraction divides by a total that
                // exists only after the first pass over the chromatogram.
                foreach (var component in peaks)
                {
                    double mm = component.MolarMass(id, 0);
                    double cf = CalcCompressFactor(component, pressure, temperature, id);
                    if (type == Mass)
                    {
                        var mass = component.ConcMass.Value;
                        // Converting from mass: x_vol ∝ w·Z/M, renormalised by the sum. The
                        // relative uncertainty is carried over unchanged, and zero mass gives zero
                        // delta to avoid 0/0.
                        component.ConcVolume.Value = mass * cf / mm / sumXmas;
                        component.ConcVolume.Delta = mass == 0
                            ? 0
                            : component.ConcMass.Delta * component.ConcVolume.Value / mass;
                        var mass2 = component.ConcMass2.Value;
                        component.ConcVolume2.Value = mass2 * cf / mm / sumXmas2;
                        component.ConcVolume2.Delta = mass2 == 0
                            ? 0
                            : component.ConcMass2.Delta * component.ConcVolume2.Value / mass2;
                    }
                    else if (type == Molar)
                    {
                        // In this branch mm1 holds the molar fraction, while mm holds the molar
                        // mass.
                        var mm1 = component.ConcMolar.Value;
                        component.ConcMass.Value = mm1 * mm / sumXmm;
                        component.ConcMass.Delta = mm1 == 0
                            ? 0
                            : component.ConcMolar.Delta * component.ConcMass.Value / mm1;
                        // Example: molar fractions 0.9 and 0.1 with compress factors 0.998 and
                        // 0.99 give sumXcf = 0.9972, so the first volume fraction is 0.8982 /
                        // 0.9972 ≈ 0.9007.
                        component.ConcVolume.Value = mm1 * cf / sumXcf;
                        component.ConcVolume.Delta = mm1 == 0
                            ? 0
                             : component.ConcMolar.Delta * component.ConcVolume.Value / mm1;


                        // The suffix-2 values use the name-level totals, so peaks with equal
                        // Conc2-derived fractions get equal results on every chromatogram.
                        var mm2 = component.ConcMolar2.Value;
                        component.ConcMass2.Value = mm2 * mm / sumXmm2;
                        component.ConcMass2.Delta = mm2 == 0
                            ? 0
                            : component.ConcMolar2.Delta * component.ConcMass2.Value / mm2;
                        component.ConcVolume2.Value = mm2 * cf / sumXcf2;
                        component.ConcVolume2.Delta = mm2 == 0
                            ? 0
                            : component.ConcMolar2.Delta * component.ConcVolume2.Value / mm2;
                    }
                    else if (type == Volume)
                    {
                        // Volume to mass is x·M/Z over Σx·M/Z, and the relative delta is kept as
                        // in the other branches.
                        var vol = component.ConcVolume.Value;
                        component.ConcMass.Value = vol * mm / cf / sumXvol;
                        component.ConcMass.Delta = vol == 0
                            ? 0
                            : component.ConcVolume.Delta * component.ConcMass.Value / vol;

                        var vol2 = component.ConcVolume2.Value;
                        component.ConcMass2.Value = vol2 * mm / cf / sumXvol2;
                        component.ConcMass2.Delta = vol2 == 0
                            ? 0
                            : component.ConcVolume2.Delta * component.ConcMass2.Value / vol2;
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetMassVolumeConc but also derives molar fractions. Mass converts to molar
        /// through w/M and to volume through w·Z/M, volume converts to mass through v·M/Z and to
        /// molar through v/Z, and molar converts as before. The suffix-2 totals come from one
        /// positive-Conc2 peak per name, the plain totals from each chromatogram. Values are
        /// assigned through DeltaValue arithmetic, and their deltas then keep the source fraction's
        /// relative uncertainty.
        /// </summary>
        public static void GetMolarMassVolumeConc(List<PeakWrapper> allPeaks, Gost31369Settings settings, string id)
        {
            var group = from p in allPeaks group p by p.ChromId;
            string type = settings.ConcType;
            double temperature = settings.MeteringTemperature;
            double pressure = settings.Pressure;
            double sumXmm2 = 0, sumXcf2 = 0, sumXmol2 = 0, sumXmas2 = 0, sumXvol2 = 0, sumXvolCf2 = 0;

            var groupNames = from p in allPeaks group p by p.Name;
            foreach (var nameGroup in groupNames)
            {
                var component = allPeaks.FirstOrDefault(p => p.Name == nameGroup.Key && (p.Conc2.Value > 0));
                if (component == null)
                {
                    continue;
                }
                double mm1 = component.MolarMass(id, 0);
                double cf = CalcCompressFactor(component, pressure, temperature, id);
                if (type == Mass)
                {
                    // Example: mass fractions 0.8 and 0.2 with molar masses 16 and 30 give
                    // sumXmol2 ≈ 0.05 + 0.00667 = 0.0567, so the first molar fraction becomes 0.05
                    // / 0.0567 ≈ 0.882.
                    sumXmol2 += component.ConcMass2.Value / mm1;
                    sumXmas2 += component.ConcMass2.Value * cf / mm1;
                }
                else if (type == Molar)
                {
                    sumXmm2 += component.ConcMolar2.Value * mm1;
                    sumXcf2 += component.ConcMolar2.Value * cf;
                }
                else if (type == Volume)
                {
                    sumXvol2 += component.ConcVolume2.Value * mm1 / cf;
                    // Volume fractions divided by Z are proportional to molar fractions, and this
                    // total renormalises them.
                    sumXvolCf2 += component.ConcVolume2.Value / cf;
                }
            }

            foreach (var chromIdGroup in group)
            {
                var peaks = allPeaks.Where(p => p.ChromId == chromIdGroup.Key);
                // Six totals per chromatogram, of which each ConcType uses two while the rest stay
                // zero.
                double sumXmm = 0, sumXcf = 0, sumXmol = 0, sumXmas = 0, sumXvol = 0, sumXvolCf = 0;

                foreach (var component in peaks)
                {
                    double mm1 = component.MolarMass(id, 0);
                    double cf = CalcCompressFactor(component, pressure, temperature, id);
                    if (type == Mass)
                    {
                        sumXmol += component.ConcMass.Value / mm1;
                        sumXmas += component.ConcMass.Value * cf / mm1;
                    }
                    else if (type == Molar)
                    {
                        sumXmm += component.ConcMolar.Value * mm1;
                        sumXcf += component.ConcMolar.Value * cf;
                    }
                    else if (type == Volume)
                    {
                        sumXvol += component.ConcVolume.Value * mm1 / cf;
                        sumXvolCf += component.ConcVolume.Value / cf;
                    }
                }

                foreach (var component in peaks)
                {
                    double mm = component.MolarMass(id, 0);
                    double cf = CalcCompressFactor(component, pressure, temperature, id);
                    if (type == Mass)
                    {
                        // Mass to molar is w/M normalised by Σw/M, and mass to volume multiplies
                        // by Z as well.
                        component.ConcMolar = component.ConcMass / mm / sumXmol;
                        // As in GetMassVolumeConc, a zero source fraction gives zero delta to
                        // avoid 0/0.
                        component.ConcMolar.Delta = component.ConcMass.Value == 0 ? 0 : component.ConcMass.Delta * component.ConcMolar.Value / component.ConcMass.Value;
                        component.ConcVolume = component.ConcMass * cf / mm / sumXmas;
                        component.ConcVolume.Delta = component.ConcMass.Value == 0 ? 0 : component.ConcMass.Delta * component.ConcVolume.Value / component.ConcMass.Value;

                        component.ConcMolar2 = component.ConcMass2 / mm / sumXmol2;
                        component.ConcMolar2.Delta = component.ConcMass2.Value == 0 ? 0 : component.ConcMass2.Delta * component.ConcMolar2.Value / component.ConcMass2.Value;
                        component.ConcVolume2 = component.ConcMass2 * cf / mm / sumXmas2;
                        component.ConcVolume2.Delta = component.ConcMass2.Value == 0 ? 0 : component.ConcMass2.Delta * component.ConcVolume2.Value / component.ConcMass2.Value;
                    }
                    else if (type == Molar)
                    {
                        // Same conversions as the molar branch of GetMassVolumeConc, written with
                        // DeltaValue arithmetic.
                        component.ConcMass = component.ConcMolar * mm / sumXmm;
                        component.ConcMass.Delta = component.ConcMolar.Value == 0 ? 0 : component.ConcMolar.Delta * component.ConcMass.Value / component.ConcMolar.Value;
                        component.ConcVolume = component.ConcMolar * cf / sumXcf;
                        component.ConcVolume.Delta = component.ConcMolar.Value == 0 ? 0 : component.ConcMolar.Delta * component.ConcVolume.Value / component.ConcMolar.Value;

                        component.ConcMass2 = component.ConcMolar2 * mm / sumXmm2;
                        component.ConcMass2.Delta = component.ConcMolar2.Value == 0 ? 0 : component.ConcMolar2.Delta * component.ConcMass2.Value / component.ConcMolar2.Value;
                        component.ConcVolume2 = component.ConcMolar2 * cf / sumXcf2;
                        component.ConcVolume2.Delta = component.ConcMolar2.Value == 0 ? 0 : component.ConcMolar2.Delta * component.ConcVolume2.Value / component.ConcMolar2.Value;
                    }
                    else if (type == Volume)
                    {
                        component.ConcMass = component.ConcVolume * mm / cf / sumXvol;
                        component.ConcMass.Delta = component.ConcVolume.Value == 0 ? 0 : component.ConcVolume.Delta * component.ConcMass.Value / component.ConcVolume.Value;
                        // Volume to molar divides by Z only, because the molar mass does not
                        // enter.
                        component.ConcMolar = component.ConcVolume / cf / sumXvolCf;
                        component.ConcMolar.Delta = component.ConcVolume.Value == 0 ? 0 : component.ConcVolume.Delta * component.ConcMolar.Value / component.ConcVolume.Value;

                        component.ConcMass2 = component.ConcVolume2 * mm / cf / sumXvol2;
                        component.ConcMass2.Delta = component.ConcVolume2.Value == 0 ? 0 : component.ConcVolume2.Delta * component.ConcMass2.Value / component.ConcVolume2.Value;
                        component.ConcMolar2 = component.ConcVolume2 / cf / sumXvolCf2;
                        component.ConcMolar2.Delta = component.ConcVolume2.Value == 0 ? 0 : component.ConcVolume2.Delta * component.ConcMolar2.Value / component.ConcVolume2.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Computes molar mass, molar, mass and volume heats, densities, relative density and Wobbe
        /// indices. The inputs are each component's fraction X, molar mass M, summation factor S,
        /// higher heat Hcg and B, plus settings for pressure, temperature, R, enthalpy and air.
        /// Only Value fields are set, each Ext copy gets the same number, and the deltas are left
        /// to CalcUncertaintyPhysicalParameters.
        /// </summary>
        public static Gost31369Parameters21[] CalcPhysicalParameters(List<Gost31369Component> components, Gost31369Settings settings)
        {
            // Index 0 holds results at reference conditions (ideal, Z = 1); index 1 holds them at
            // metering conditions with kp. CalcUncertaintyPhysicalParameters relies on this order.
            var result = new[] { new Gost31369Parameters21(settings), new Gost31369Parameters21(settings) };

            // Each total is a fraction-weighted sum over the components; with fractions summing to
            // 1, M is the mixture molar mass.
            double M = 0, sumX_S = 0, sumX_HcgMol = 0, sumX_B = 0;
            foreach (var comp in components)
            {
                M += comp.X * comp.M;
                sumX_S += comp.X * comp.S;
                sumX_HcgMol += comp.X * comp.Hcg;
                // The B-weighted enthalpy term turns the higher molar heat into the lower one:
                // hcgmol1 = ΣxHcg - ΣxB·H/2.
                sumX_B += comp.X * comp.B * settings.Enthalpy.Value / 2;
            }
            var hcgmol1 = sumX_HcgMol - sumX_B;
            var hcgMas = sumX_HcgMol / M;
            // This mass value is divided by M from the lower molar heat, despite the variable's
            // name. It feeds LowCombustionHeatMass.
            var hcgVol = hcgmol1 / M;
            // Mixture compress factor from the squared fraction-weighted summation factor: ΣxS =
            // 0.05 at pressure 101.325 gives kp = 1 - 0.0025 = 0.9975.
            var kp = 1 - settings.Pressure / 101.325 * Math.Pow(sumX_S, 2);
            // Molar volume of an ideal gas, with temperature converted from °C to K.
            var vm = settings.R.Value * (settings.MeteringTemperature + 273.15) / settings.Pressure;
            // The real-gas molar volume is the ideal one times kp, so every value divided by vmst
            // differs from its ideal counterpart by the factor 1/kp.
            var vmst = kp * vm;
            // Relative density is a ratio of molar masses, e.g. M = 16 with Mair.Value = 32 gives
            // 0.5. At metering conditions it is scaled by Zair/kp.
            var plotAir = M / settings.Mair.Value;
            var plotAirst = plotAir * settings.Zair.Value / kp;
            var plot = M / vm;
            var plotst = plot / kp;
            // Volumetric heats are molar heats divided by molar volume. b0 and b0st take the ideal
            // volume with the high and low heat, while bvst and byst take the real one.
            var b0 = sumX_HcgMol / vm;
            var b0st = hcgmol1 / vm;
            var bvst = sumX_HcgMol / vmst;
            var byst = hcgmol1 / vmst;
            // Each Wobbe index divides a volumetric heat by the square root of the matching
            // relative density, e.g. 36 / sqrt(0.64) = 45.
            var w0f = b0 / Math.Sqrt(plotAir);
            var wh0 = b0st / Math.Sqrt(plotAir);
            var whf = bvst / Math.Sqrt(plotAirst);
            var wh = byst / Math.Sqrt(plotAirst);
            // Molar mass, summation factor and molar heats are computed once and copied into both
            // entries.
            result[0].MolarMass.Value = result[1].MolarMass.Value = M;
            result[0].MolarMassExt.Value = result[1].MolarMassExt.Value = M;
            result[0].SumFactor.Value = result[1].SumFactor.Value = sumX_S;
            result[0].CompressFactor.Value = 1.0;
            result[1].CompressFactor.Value = kp;
            result[0].HighCombustionHeatMolar.Value = result[1].HighCombustionHeatMolar.Value = sumX_HcgMol;
            result[0].HighCombustionHeatMolarExt.Value = result[1].HighCombustionHeatMolarExt.Value = sumX_HcgMol;
            result[0].LowCombustionHeatMolar.Value = result[1].LowCombustionHeatMolar.Value = hcgmol1;
            result[0].LowCombustionHeatMolarExt.Value = result[1].LowCombustionHeatMolarExt.Value = hcgmol1;
            // An empty component list gives M = 0 and 0/0 = NaN, which is stored as 0. The
            // volume-based values are not guarded this way.
            result[0].HighCombustionHeatMass.Value = result[1].HighCombustionHeatMass.Value
                = result[0].HighCombustionHeatMassExt.Value = result[1].HighCombustionHeatMassExt.Value
                = double.IsNaN(hcgMas) ? 0 : hcgMas;
            result[0].LowCombustionHeatMass.Value = result[1].LowCombustionHeatMass.Value
                = result[0].LowCombustionHeatMassExt.Value = result[1].LowCombustionHeatMassExt.Value
                = double.IsNaN(hcgVol) ? 0 : hcgVol;
            // Volumetric heats, densities and Wobbe indices differ between the entries because
            // they use vm or vmst.
            result[0].HighCombustionHeatVolume.Value = result[0].HighCombustionHeatVolumeExt.Value = b0;
            result[1].HighCombustionHeatVolume.Value = result[1].HighCombustionHeatVolumeExt.Value = bvst;
            result[0].LowCombustionHeatVolume.Value = result[0].LowCombustionHeatVolumeExt.Value = b0st;
            result[1].LowCombustionHeatVolume.Value = result[1].LowCombustionHeatVolumeExt.Value = byst;
            result[0].DensityAbs.Value
                = result[0].DensityAbsExt.Value
                    = plot;
            result[1].DensityAbs.Value
                = result[1].DensityAbsExt.Value
                    = plotst;
            result[0].DensityRel.Value = plotAir;
            result[1].DensityRel.Value = plotAirst;
            result[0].HighWobbe.Value = result[0].HighWobbeExt.Value = double.IsNaN(w0f) ? 0 : w0f;
            result[1].HighWobbe.Value = result[1].HighWobbeExt.Value = double.IsNaN(whf) ? 0 : whf;
            result[0].LowWobbe.Value = result[0].LowWobbeExt.Value = double.IsNaN(wh0) ? 0 : wh0;
            result[1].LowWobbe.Value = result[1].LowWobbeExt.Value = double.IsNaN(wh) ? 0 : wh;

            return result;
        }

        /// <summary>
        /// Fills the Delta fields of the two-entry array from CalcPhysicalParameters. It uses the
        /// uncertainties of component fractions, molar masses, summation factors and heats, plus
        /// the constants in settings. Each squared relative uncertainty is built from sensitivity
        /// sums over the components, diagonal-only or with Rxx cross terms. Shared terms are then
        /// added, the square root is multiplied by the value, and several results that come out NaN
        /// are stored as 0. It needs Rmm from SetComponents and Rxx from
        /// CalcCorellationMatrixComponents.
        /// </summary>
        public static void CalcUncertaintyPhysicalParameters(Gost31369Parameters21[] result, List<Gost31369Component> components, Gost31369Settings settings)
        {
            // Both reference and metering results are needed, because values are read from indices
            // 0 and 1.
            if (result.Count() < 2)
                return;
            // Totals come from the reference entry, while the metering volumetric heats, densities
            // and Wobbe indices come from entry 1; sf is kp from the metering entry.
            var Mr = result[0].MolarMass.Value;
            var sumXS = result[0].SumFactor.Value;
            var hcgmol11 = result[0].HighCombustionHeatMolar.Value;
            var hcgmol12 = result[0].LowCombustionHeatMolar.Value;
            var hcgMas11 = result[0].HighCombustionHeatMass.Value;
            var hcgMas12 = result[0].LowCombustionHeatMass.Value;
            var hcgVol11 = result[0].HighCombustionHeatVolume.Value;
            var hcgVol12 = result[0].LowCombustionHeatVolume.Value;
            var hcgVol21 = result[1].HighCombustionHeatVolume.Value;
            var hcgVol22 = result[1].LowCombustionHeatVolume.Value;
            var w0f = result[0].HighWobbe.Value;
            var wh0 = result[0].LowWobbe.Value;
            var whf = result[1].HighWobbe.Value;
            var wh = result[1].LowWobbe.Value;
            var sf = result[1].CompressFactor.Value;
            var plotAir = result[0].DensityRel.Value;
            var plotAirst = result[1].DensityRel.Value;
            var plot = result[0].DensityAbs.Value;
            var plotst = result[1].DensityAbs.Value;

            double uMr2 = 0, uS1 = 0, uMr1 = 0, uS2xM_2 = 0
                , uS21 = 0, uS2 = 0, um1 = 0
                , Q12 = 0, Qst12 = 0, sum2 = 0, Q11 = 0
                , uh2 = 0, uh12 = 0, uhst2 = 0, uhst12 = 0
                , uw0f2 = 0, uwh0f2 = 0, sumXS0 = 0
                , uw02 = 0, uw0st2 = 0, uwh02 = 0, uwhst2 = 0, uwh2 = 0;
            foreach (var comp in components)
            {
                // Diagonal terms: molar-mass uncertainty from fraction uncertainties, Σ(M·ux)²,
                // and summation-factor uncertainty from fraction and S uncertainties.
                uMr2 += Math.Pow(comp.M * comp.Ux, 2);
                uS1 += Math.Pow(comp.X, 2) * Math.Pow(comp.Us, 2);
                uMr1 += Math.Pow(comp.S * comp.Ux, 2);
                uS2xM_2 += Math.Pow(comp.X * comp.Us, 2);
                // Q12 collects the uncertainty of the tabulated heats, Σ(x·uHcg)², and is added to
                // every heat and Wobbe result below.
                Q12 += Math.Pow(comp.X * comp.UHcg, 2);
                if (settings.IsSingleCorrelationMatrix)
                {
                    Qst12 += Math.Pow(comp.Hcg * comp.Ux, 2);
                }
                // sum2 = ΣxB, halved later, is the sensitivity of the low heat to the enthalpy
                // constant, since the low heat subtracts ΣxB·H/2.
                sum2 += comp.X * comp.B;
                sumXS0 += Math.Pow(comp.X * comp.Us, 2);
                if (settings.IsSingleCorrelationMatrix)
                {
                    // Hcg - H·B/2 is each component's lower heat, the same reduction
                    // CalcPhysicalParameters applies to the total.
                    Q11 += Math.Pow((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) * comp.Ux, 2);
                    // Each bracket is the derivative of a relative result with respect to one
                    // fraction. For the mass heat ΣxHcg/ΣxM it is Hcg/ΣxHcg - M/ΣxM. Wobbe terms
                    // use M/(2·Mr) because of the square root of relative density, and terms with
                    // S·sumXS/sf carry the dependence through the compress factor.
                    uh2 += Math.Pow((comp.Hcg / hcgmol11 - (comp.M / Mr)) * comp.Ux, 2);
                    uh12 += Math.Pow(((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) / hcgmol12 - (comp.M / Mr)) * comp.Ux, 2);
                    uhst2 += Math.Pow(comp.Hcg * comp.Ux / hcgmol11, 2);
                    uhst12 += Math.Pow((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) * comp.Ux / hcgmol12, 2);
                    uw0f2 += Math.Pow((comp.Hcg / hcgmol11 + 2 * comp.S * sumXS / sf) * comp.Ux, 2);
                    uwh0f2 += Math.Pow(((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) / hcgmol12 + 2 * comp.S * sumXS / sf) * comp.Ux, 2);
                    uwh2 += Math.Pow((comp.M / Mr + 2 * comp.S * sumXS / sf) * comp.Ux, 2);
                    uw02 += Math.Pow((comp.Hcg / hcgmol11 - comp.M / (2 * Mr)) * comp.Ux, 2);
                    uw0st2 += Math.Pow((comp.Hcg / hcgmol11 + comp.S * sumXS / sf - comp.M / (2 * Mr)) * comp.Ux, 2);
                    uwh02 += Math.Pow(((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) / hcgmol12 - comp.M / (2 * Mr)) * comp.Ux, 2);
                    uwhst2 += Math.Pow(((comp.Hcg - settings.Enthalpy.Value * comp.B / 2) / hcgmol12 + comp.S * sumXS / sf - comp.M / (2 * Mr)) * comp.Ux, 2);
                }
            }
            // Relative variance of the compress factor kp = 1 - p/101.325*(Σx·s)², from the s
            // uncertainties only. The factor 4 comes from differentiating the square.
            var uKpr = 4 * Math.Pow(sumXS, 2) * sumXS0 / Math.Pow(sf, 2);
            // Rxx and Rmm are indexed by position in components. Their order must match the order
            // SetComponents produced, and both must be at least as large as Rxx. A null Rxx skips
            // the covariance terms entirely.
            for (var i = 0; i < (settings.Rxx?.GetLength(0) ?? 0); i++)
                for (var j = 0; j < (settings.Rxx?.GetLength(1) ?? 0); j++)
                {
                    var M1 = components[i].M;
                    var M2 = components[j].M;
                    var Um1 = components[i].Um;
                    var Um2 = components[j].Um;
                    var X1 = components[i].X;
                    var X2 = components[j].X;
                    var Ux1 = components[i].Ux;
                    var Ux2 = components[j].Ux;
                    var S1 = components[i].S;
                    var S2 = components[j].S;
                    var Hcg1 = components[i].Hcg;
                    var Hcg2 = components[j].Hcg;
                    // For i == j with Rxx equal to 1 these products equal the diagonal squares, so
                    // the double sum holds variances and covariances together. um1 takes the
                    // atomic-mass part of molar-mass uncertainty from Rmm.
                    uS2 += M1 * M2 * Ux1 * Ux2 * settings.Rxx[i, j];
                    um1 += X1 * X2 * Um1 * Um2 * settings.Rmm[i, j];
                    uS21 += S1 * Ux1 * S2 * Ux2 * settings.Rxx[i, j];
                    // With a full correlation matrix, every sensitivity sum gets these
                    // Rxx-weighted cross products in place of the per-component squares from the
                    // first loop.
                    if (!settings.IsSingleCorrelationMatrix)
                    {
                        Qst12 += Hcg1 * Ux1 * Hcg2 * Ux2 * settings.Rxx[i, j];
                        Q11 += (components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) * components[i].Ux * components[j].Ux * settings.Rxx[i, j] * (components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2);
                        uh2 += (components[i].Hcg / hcgmol11 - (components[i].M / Mr)) * components[i].Ux * (components[j].Hcg / hcgmol11 - components[j].M / Mr) * components[j].Ux * settings.Rxx[i, j];
                        uh12 += ((components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) / hcgmol12 - (components[i].M / Mr)) * components[i].Ux * ((components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2) / hcgmol12 - components[j].M / Mr) * components[j].Ux * settings.Rxx[i, j];
                        uhst2 += components[i].Hcg / hcgmol11 * components[i].Ux * (components[j].Hcg / hcgmol11) * components[j].Ux * settings.Rxx[i, j];
                        uhst12 += (components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) / hcgmol12 * components[i].Ux * ((components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2) / hcgmol12) * components[j].Ux * settings.Rxx[i, j];
                        uw0f2 += (components[i].Hcg / hcgmol11 + 2 * components[i].S * sumXS / sf) * components[i].Ux * (components[j].Hcg / hcgmol11 + 2 * components[j].S * sumXS / sf) * components[j].Ux * settings.Rxx[i, j];
                        uwh0f2 += ((components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) / hcgmol12 + 2 * components[i].S * sumXS / sf) * components[i].Ux * ((components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2) / hcgmol12 + 2 * components[j].S * sumXS / sf) * components[j].Ux * settings.Rxx[i, j];
                        uwh2 += (components[i].M / Mr + 2 * components[i].S * sumXS / sf) * components[i].Ux * (components[j].M / Mr + 2 * components[j].S * sumXS / sf) * components[j].Ux * settings.Rxx[i, j];
                        uw02 += (components[i].Hcg / hcgmol11 - components[i].M / (2 * Mr)) * components[i].Ux * (components[j].Hcg / hcgmol11 - components[j].M / (2 * Mr)) * components[j].Ux * settings.Rxx[i, j];
                        uw0st2 += (components[i].Hcg / hcgmol11 - components[i].M / (2 * Mr) + components[i].S * sumXS / sf) * components[i].Ux * (components[j].Hcg / hcgmol11 - components[j].M / (2 * Mr) + components[j].S * sumXS / sf) * components[j].Ux * settings.Rxx[i, j];
                        uwh02 += ((components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) / hcgmol12 - components[i].M / (2 * Mr)) * components[i].Ux * ((components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2) / hcgmol12 - components[j].M / (2 * Mr)) * components[j].Ux * settings.Rxx[i, j];
                        uwhst2 += ((components[i].Hcg - settings.Enthalpy.Value * components[i].B / 2) / hcgmol12 - components[i].M / (2 * Mr) + components[i].S * sumXS / sf) * components[i].Ux * ((components[j].Hcg - settings.Enthalpy.Value * components[j].B / 2) / hcgmol12 - components[j].M / (2 * Mr) + components[j].S * sumXS / sf) * components[j].Ux * settings.Rxx[i, j];
                    }
                }
            // Single matrix means diagonal only, so the per-component squares gathered above are
            // used. Otherwise the full Rxx double sum already holds those diagonal terms, and only
            // the Us contribution (uS1) is added.
            uS21 = (settings.IsSingleCorrelationMatrix) ? uMr1 + uS2xM_2 : uS21 + uS1;
            // um1 is accumulated only inside the Rxx loop, so a null Rxx leaves it at zero even in
            // single-matrix mode.
            var uMr = Math.Sqrt(settings.IsSingleCorrelationMatrix ? uMr2 + um1 : uS2 + um1);
            result[0].MolarMass.Delta = result[1].MolarMass.Delta = uMr;
            result[0].MolarMassExt.Delta = result[1].MolarMassExt.Delta = uMr;
            var uSr = Math.Sqrt(uS21);
            result[0].SumFactor.Delta = result[1].SumFactor.Delta = uSr;
            // At reference conditions the compress factor is fixed at 1, so it has no uncertainty.
            // NaN marks it as not applicable.
            result[0].CompressFactor.Delta = double.NaN;
            // Compress factor uncertainty is taken as 2·Σx·s·u(Σx·s), the derivative of the
            // squared sum. The pressure ratio is not included.
            var usf = 2 * result[1].SumFactor.Value * uSr;
            result[1].CompressFactor.Delta = usf;
            // Q12, the uncertainty from the component heats themselves, is added once for both
            // matrix modes. It is deliberately not part of the Rxx sum.
            Qst12 += Q12;
            // Example: a fraction term of 0.09 plus Q12 of 0.16 gives a molar heat uncertainty of
            // 0.5.
            var uhh = Math.Sqrt(Qst12);
            result[0].HighCombustionHeatMolar.Delta = result[1].HighCombustionHeatMolar.Delta = uhh;
            result[0].HighCombustionHeatMolarExt.Delta = result[1].HighCombustionHeatMolarExt.Delta = uhh;
            // The low heat adds the enthalpy term (ΣxB/2·uH)², so ΣxB = 2 and uH = 0.1 add 0.01.
            Q11 += Q12 + Math.Pow(sum2 / 2, 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uhl = Math.Sqrt(Q11);
            result[0].LowCombustionHeatMolar.Delta = result[1].LowCombustionHeatMolar.Delta = uhl;
            result[0].LowCombustionHeatMolarExt.Delta = result[1].LowCombustionHeatMolarExt.Delta = uhl;
            // Dividing Q12 and um1 by the squared totals makes them relative like the sum, and the
            // root is then multiplied by the mass heat to give an absolute delta.
            uh2 += Q12 / Math.Pow(hcgmol11, 2) + um1 / Math.Pow(Mr, 2);
            var uh = Math.Sqrt(uh2) * hcgMas11;
            result[0].HighCombustionHeatMass.Delta = result[1].HighCombustionHeatMass.Delta = result[0].HighCombustionHeatMassExt.Delta = result[1].HighCombustionHeatMassExt.Delta = double.IsNaN(uh) ? 0 : uh;
            uh12 += Q12 / Math.Pow(hcgmol12, 2) + um1 / Math.Pow(Mr, 2) +
                    Math.Pow(sum2 / (2 * hcgmol12), 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uhm = Math.Sqrt(uh12) * hcgMas12;
            result[0].LowCombustionHeatMass.Delta = result[1].LowCombustionHeatMass.Delta = result[0].LowCombustionHeatMassExt.Delta = result[1].LowCombustionHeatMassExt.Delta = double.IsNaN(uhm) ? 0 : uhm;
            // Volumetric heats add R's relative variance because vm is proportional to R.
            uhst2 += Q12 / Math.Pow(hcgmol11, 2) +
                     Math.Pow(settings.R.Delta / settings.R.Value, 2);
            var uhvst = Math.Sqrt(uhst2) * hcgVol11;
            result[0].HighCombustionHeatVolume.Delta = result[0].HighCombustionHeatVolumeExt.Delta = double.IsNaN(uhvst) ? 0 : uhvst;
            // The metering volumetric heat also takes uKpr, the kp variance, and is scaled by the
            // metering value hcgVol21.
            uw0f2 += Q12 / Math.Pow(hcgmol11, 2) + uKpr +
                     Math.Pow(settings.R.Delta / settings.R.Value, 2);
            var uhvst2 = Math.Sqrt(uw0f2) * hcgVol21;
            result[1].HighCombustionHeatVolume.Delta = result[1].HighCombustionHeatVolumeExt.Delta = double.IsNaN(uhvst2) ? 0 : uhvst2;
            uhst12 += Q12 / Math.Pow(hcgmol12, 2) +
                      Math.Pow(settings.R.Delta / settings.R.Value, 2) +
                      Math.Pow(sum2 / (2 * hcgmol12), 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uhv = Math.Sqrt(uhst12) * hcgVol12;
            result[0].LowCombustionHeatVolume.Delta = result[0].LowCombustionHeatVolumeExt.Delta = double.IsNaN(uhv) ? 0 : uhv;
            uwh0f2 += Q12 / Math.Pow(hcgmol12, 2) + uKpr +
                      Math.Pow(settings.R.Delta / settings.R.Value, 2) + Math.Pow(sum2 / (2 * hcgmol12), 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uhv2 = Math.Sqrt(uwh0f2) * hcgVol22;
            result[1].LowCombustionHeatVolume.Delta = result[1].LowCombustionHeatVolumeExt.Delta = double.IsNaN(uhv2) ? 0 : uhv2;
            // Ideal density M/vm combines the relative uncertainties of M and R in quadrature,
            // e.g. 0.003 and 0.004 give 0.005 relative.
            var uplot = Math.Sqrt(Math.Pow(uMr / Mr, 2) + Math.Pow(settings.R.Delta / settings.R.Value, 2)) * plot;
            result[0].DensityAbs.Delta = result[0].DensityAbsExt.Delta = double.IsNaN(uplot) ? 0 : uplot;
            // Density at metering conditions adds um1, uKpr and R to its fraction-based sum.
            uwh2 += um1 / Math.Pow(Mr, 2) + uKpr +
                    Math.Pow(settings.R.Delta / settings.R.Value, 2);
            var uplotst = Math.Sqrt(uwh2) * plotst;
            result[1].DensityAbs.Delta = result[1].DensityAbsExt.Delta = double.IsNaN(uplotst) ? 0 : uplotst;
            // Ideal relative density adds the relative uncertainties of Mair and Zair to that of
            // M.
            var uplotAir = Math.Sqrt(Math.Pow(uMr / Mr, 2) + Math.Pow(settings.Mair.Delta / settings.Mair.Value, 2) +
                                     Math.Pow(settings.Zair.Delta / settings.Zair.Value, 2)) * plotAir;
            result[0].DensityRel.Delta = double.IsNaN(uplotAir) ? 0 : uplotAir;
            // The relative density at metering conditions shares the R term with plotst, so R's
            // share is subtracted from plotst's relative uncertainty before the air terms are
            // added.
            var uplotAirst = Math.Sqrt(Math.Pow(uplotst / plotst, 2) - Math.Pow(settings.R.Delta / settings.R.Value, 2) +
                                       Math.Pow(settings.Mair.Delta / settings.Mair.Value, 2) + Math.Pow(settings.Zair.Delta / settings.Zair.Value, 2)) * plotAirst;
            result[1].DensityRel.Delta = double.IsNaN(uplotAirst) ? 0 : uplotAirst;
            // Wobbe indices depend on the square root of relative density, so the molar-mass, Mair
            // and Zair terms enter with halved relative uncertainty, hence the factors 4 and 2.
            uw02 += Q12 / Math.Pow(hcgmol11, 2) + um1 / (4 * Math.Pow(Mr, 2)) +
                    Math.Pow(settings.R.Delta / settings.R.Value, 2) + Math.Pow(settings.Mair.Delta / (settings.Mair.Value * 2), 2) +
                    Math.Pow(settings.Zair.Delta / (settings.Zair.Value * 2), 2);
            var uw0 = Math.Sqrt(uw02) * w0f;
            result[0].HighWobbe.Delta = result[0].HighWobbeExt.Delta = double.IsNaN(uw0) ? 0 : uw0;
            // The metering Wobbe index also takes a quarter of uKpr, for the same square-root
            // reason.
            uw0st2 += Q12 / Math.Pow(hcgmol11, 2) + um1 / (4 * Math.Pow(Mr, 2)) + uKpr / 4 +
                      Math.Pow(settings.R.Delta / settings.R.Value, 2) + Math.Pow(settings.Mair.Delta / (settings.Mair.Value * 2), 2) +
                      Math.Pow(settings.Zair.Delta / (settings.Zair.Value * 2), 2);
            var uw0st = Math.Sqrt(uw0st2) * whf;
            result[1].HighWobbe.Delta = result[1].HighWobbeExt.Delta = double.IsNaN(uw0st) ? 0 : uw0st;
            // Low-heat Wobbe indices add the enthalpy term, as the low heats do.
            uwh02 += Q12 / Math.Pow(hcgmol12, 2) + um1 / (4 * Math.Pow(Mr, 2)) +
                     Math.Pow(settings.R.Delta / settings.R.Value, 2) + Math.Pow(settings.Mair.Delta / (settings.Mair.Value * 2), 2) +
                     Math.Pow(settings.Zair.Delta / (settings.Zair.Value * 2), 2) + Math.Pow(sum2 / (2 * hcgmol12), 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uwh0 = Math.Sqrt(uwh02) * wh0;
            result[0].LowWobbe.Delta = result[0].LowWobbeExt.Delta = double.IsNaN(uwh0) ? 0 : uwh0;
            uwhst2 += Q12 / Math.Pow(hcgmol12, 2) + um1 / (4 * Math.Pow(Mr, 2)) + uKpr / 4 +
                      Math.Pow(settings.R.Delta / settings.R.Value, 2) + Math.Pow(settings.Mair.Delta / (settings.Mair.Value * 2), 2) +
                      Math.Pow(settings.Zair.Delta / (settings.Zair.Value * 2), 2) +
                      Math.Pow(sum2 / (2 * hcgmol12), 2) * Math.Pow(settings.Enthalpy.Delta, 2);
            var uwh = Math.Sqrt(uwhst2) * wh;
            result[1].LowWobbe.Delta = result[1].LowWobbeExt.Delta = double.IsNaN(uwh) ? 0 : uwh;
        }

        /// <summary>
        /// Returns the compressibility of air and its uncertainty as a new DeltaValue on every
        /// call, so callers may change it. With the 1e-15 tolerance passed to IsEqual, a
        /// temperature such as 15.5500001 misses the table rows.
        /// </summary>
        private static DeltaValue GetZair(double temperature)
        {
            // Air compressibility is tabulated only for 0, 15 and 15.55 °C. Any other temperature
            // falls back to the 20 °C-style last value.
            if (temperature.IsEqual(0, 1e-15))
                return new DeltaValue { Value = 0.999419, Delta = 0.000015 };
            if (temperature.IsEqual(15, 1e-15))
                return new DeltaValue { Value = 0.999595, Delta = 0.000015 };
            if (temperature.IsEqual(15.55, 1e-15))
                return new DeltaValue { Value = 0.999601, Delta = 0.000015 };
            return new DeltaValue { Value = 0.999645, Delta = 0.000015 };
        }

        /// <summary>
        /// Builds one Gost31369Component per peak name from the first peak of that name, whatever
        /// its concentration, in first-appearance order. When isNeedSaveHistory is set, that peak
        /// is also appended to resultComponents and tagged with its reference token. Fractions come
        /// from ConcMolar2, so molar fractions must already exist, and settings.Rmm is overwritten
        /// to match the returned order.
        /// </summary>
        public static List<Gost31369Component> SetComponents(List<PeakWrapper> allPeaks, List<PeakWrapper> resultComponents, Gost31369Settings settings, bool isNeedSaveHistory)
        {
            var components = new List<Gost31369Component>();
            var massUncerts = new List<MolarMassUncertainty>();
            var groupNames = from p in allPeaks group p by p.Name;
            foreach (var group in groupNames)
            {
                // There is no positive-Conc2 filter here, unlike the conversion methods, so a
                // component with zero averaged concentration still gets an entry.
                var peak = allPeaks.FirstOrDefault(p => p.Name == group.Key);
                if (peak != null)
                {
                    if (isNeedSaveHistory)
                    {
                        // resultComponents is only appended to, so repeated calls add the same
                        // peaks again.
                        resultComponents.Add(peak);

                        var componentToken = peak.Name;

                        // The reference name replaces the peak name as the stored token when a
                        // synonym matches. Otherwise the peak name is kept.
                        var reference = settings.Reference.Components.FirstOrDefault(c => CombineBase.IsRefSynonim(settings.Reference, componentToken, c.Name));
                        if (reference != null)
                        {
                            componentToken = reference.Name;
                            // The token is written into Extras only when a reference synonym
                            // matches.
                            CombineHelper.AddOrSet(peak.Extras, "Gost31371ComponentToken", componentToken, "");
                        }
                    }
                    // Air gets a dedicated molar-mass uncertainty. CalcCorellationMatrix treats it
                    // as uncorrelated with every other component.
                    var massUncert = CombineBase.IsRefSynonim(settings.Reference, peak.Name, "air") ? MolarMassUncertainty.GetAirMolarMassUncertainty(peak, Id, settings) : new MolarMassUncertainty(peak, Id, settings.AtomMolarMass);
                    massUncert.ConcUncert2 = peak.ConcMolar2.Delta;
                    var mr = massUncert.MolarMass.Value;
                    massUncerts.Add(massUncert);
                    // S and Us are read at the metering temperature, S0 at temperature 0, and Hcg
                    // with UHcg at the combustion temperature. X and Ux are the averaged molar
                    // fractions, while Xk and Uxk are the averaged raw concentrations.
                    components.Add(new Gost31369Component
                    {
                        Name = peak.Name,
                        X = peak.ConcMolar2.Value,
                        Ux = peak.ConcMolar2.Delta,
                        Xk = peak.Conc2.Value,
                        Uxk = peak.Conc2.Delta,
                        M = mr,
                        Um = massUncert.MolarMass.Delta,
                        S = peak.SumFactor(Id, settings.MeteringTemperature).Value,
                        S0 = peak.SumFactor(Id, 0).Value,
                        B = massUncert.B,
                        Hcg =
                            peak.HighCombustionHeat(Id, settings.CombustionTemperature).Value,
                        UHcg =
                            peak.HighCombustionHeat(Id, settings.CombustionTemperature).Delta,
                        Us = peak.SumFactor(Id, settings.MeteringTemperature).Delta
                    });
                }
            }

            // Rmm is rebuilt on every call, in the same order as the returned components list, for
            // use in CalcUncertaintyPhysicalParameters.
            settings.Rmm = CalcCorellationMatrix(massUncerts);

            return components;
        }

        /// <summary>
        /// Returns a named constant's value and delta from the reference's Constants table, taken
        /// from the second and third cells of the first row in which the name appears.
        /// </summary>
        public static DeltaValue GetConstantRef(ReferencePackage reference, string name)
        {
            var item = reference.GetTable(Constants).FirstOrDefault(c => c.Contains(name));
            // A row needs a name, a value and a delta. A shorter or missing row returns null, so
            // callers must check for it.
            if (item == null || item.Count < 3)
            {
                return null;
            }
            return new DeltaValue
            {
                Value = CombineBase.ToDoubleSafe(item[1], Double.NaN),
                Delta = CombineBase.ToDoubleSafe(item[2], Double.NaN),
            };
        }

        /// <summary>
        /// Builds the correlation matrix of component molar masses, aligned with the order of the
        /// input list. The diagonal is 1 and any pair involving air is 0. Other pairs come from the
        /// shared uncertainties of the five atom kinds counted in A to E.
        /// </summary>
        public static double[,] CalcCorellationMatrix(List<MolarMassUncertainty> molarMassUncerts)
        {
            var n = molarMassUncerts.Count;
            var R = new double[n, n];
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    if (i == j)
                    {
                        R[i, j] = 1d;
                    }
                    else
                    if (molarMassUncerts[i].IsAir || molarMassUncerts[j].IsAir)
                    {
                        R[i, j] = 0;
                    }
                    else
                    {
                        var a1 = molarMassUncerts[i].A;
                        var a2 = molarMassUncerts[j].A;
                        var a_deltaU = molarMassUncerts[i].Ua;
                        var b1 = molarMassUncerts[i].B;
                        var b2 = molarMassUncerts[j].B;
                        var b_deltaU = molarMassUncerts[i].Ub;
                        var c1 = molarMassUncerts[i].C;
                        var c2 = molarMassUncerts[j].C;
                        var c_deltaU = molarMassUncerts[i].Uc;
                        var d1 = molarMassUncerts[i].D;
                        var d2 = molarMassUncerts[j].D;
                        var d_deltaU = molarMassUncerts[i].Ud;
                        var e1 = molarMassUncerts[i].E;
                        var e2 = molarMassUncerts[j].E;
                        var e_deltaU = molarMassUncerts[i].Ue;

                        // Example: component i with A = 1 and component j with A = 2, only A
                        // nonzero, Ua = 0.01, and deltas 0.01 and 0.02 give 2e-4 / 2e-4 = 1, full
                        // correlation. A zero molar-mass delta on either side makes the entry
                        // infinite or NaN.
                        var deltaC1 = molarMassUncerts[i].MolarMass.Delta;
                        var deltaC2 = molarMassUncerts[j].MolarMass.Delta;

                        // Correlation of two molar masses through shared atomic-mass
                        // uncertainties. The per-atom uncertainties are taken from component i
                        // only.
                        R[i, j] = (a1 * a2 * a_deltaU * a_deltaU + b1 * b2 * b_deltaU * b_deltaU + c1 * c2 * c_deltaU * c_deltaU + d1 * d2 * d_deltaU * d_deltaU + e1 * e2 * e_deltaU * e_deltaU) / (deltaC1 * deltaC2);
                    }
                }
            }

            return R;
        }

        /// <summary>
        /// Builds settings.Rxx, the correlation matrix of the averaged molar fractions, in one of
        /// three forms. It is the identity when IsSingleCorrelationMatrix is set, negative
        /// correlations with the main component when methane-by-difference is on, and otherwise a
        /// formula from raw concentrations and fraction uncertainties.
        /// </summary>
        public static void CalcCorellationMatrixComponents(List<PeakWrapper> allPeaks, Gost31369Settings settings)
        {
            // With no peaks, settings.Rxx is left as it was rather than emptied.
            if (allPeaks.Count < 1)
            {
                return;
            }

            var firstChromId = allPeaks[0].ChromId;
            // Only the first chromatogram is used. The Conc2/ConcMolar2 values are the same
            // averaged values on every chromatogram, so one copy of each component is enough. NaN
            // values are dropped, which can make n smaller than the component list.
            var peaks = allPeaks.Where(p => p.ChromId == firstChromId && !double.IsNaN(p.Conc2.Value) && !double.IsNaN(p.Conc2.Delta)).Select(p => new { X = new DeltaValue { Value = p.Conc2.Value, Delta = p.Conc2.Delta }, Xn = new DeltaValue { Value = p.ConcMolar2.Value, Delta = p.ConcMolar2.Delta }, p.Name }).ToArray();
            // X and Xn are fresh DeltaValue copies, so changing xm.Xn.Delta below affects only
            // this array, not the peak's ConcMolar2.
            var n = peaks.Length;
            var R = new double[n, n];

            double sumUx = 0, sumX = 0;
            foreach (var comp in peaks)
            {
                // The main component's own uncertainty is left out of sumUx. Under
                // methane-by-difference it is replaced by sumUx itself.
                if (comp.Name != settings.MainComponent)
                {
                    sumUx += Math.Pow(comp.Xn.Delta, 2);
                }

                // sumX includes the main component, while sumUx does not.
                sumX += comp.Xn.Value;
            }

            var mainName = settings.MainComponent;

            var xm = peaks.FirstOrDefault(c => c.Name == mainName);
            // If xm is null, no peak carries the main name, so the by-difference branch below only
            // writes zeros off the diagonal and never reads xm.
            if (settings.IsMethaneByDifference && xm != null)
            {
                // With methane-by-difference, the main component's uncertainty is the
                // root-sum-square of all the others' uncertainties. This replaces its measured
                // delta before the matrix is built.
                xm.Xn.Delta = Math.Sqrt(sumUx);
            }

            var isNotMethaneByDifference = !settings.IsMethaneByDifference;
            var singleMatrix = settings.IsSingleCorrelationMatrix;
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // Single-matrix mode takes precedence over methane-by-difference, giving the
                    // identity either way.
                    if (singleMatrix)
                    {
                        R[i, j] = i == j ? 1 : 0;
                    }
                    else
                    if (isNotMethaneByDifference)
                    {
                        if (i == j)
                        {
                            R[i, j] = 1d;
                        }
                        else
                        {
                            // sf1 and sf2 are uncertainties of the normalised fractions, while dx1
                            // and dx2 are raw concentration uncertainties.
                            var x1 = peaks[i].X.Value;
                            var sf1 = peaks[i].Xn.Delta;
                            var dx1 = peaks[i].X.Delta;
                            var x2 = peaks[j].X.Value;
                            var sf2 = peaks[j].Xn.Delta;
                            var dx2 = peaks[j].X.Delta;

                            // Covariance of two normalised fractions. Each is x/sumX with
                            // independent raw uncertainties; the cross term sumUx covers every
                            // non-main component.
                            var deltaC = (-x1 * (sf2 * sf2) - (x2 * sf1 * sf1) + x1 * x2 * sumUx) / (sumX * sumX);
                            // Entries are correlation coefficients, so deltaC is divided by the
                            // product of the raw uncertainties dx1*dx2. A zero Conc2.Delta on
                            // either peak therefore yields infinity or NaN here.
                            R[i, j] = deltaC / (dx1 * dx2);
                        }
                    }
                    else
                    {
                        if (i == j)
                        {
                            R[i, j] = 1d;
                        }
                        else
                        if (peaks[i].Name == mainName || peaks[j].Name == mainName)
                        {
                            var nc = (peaks[i].Name == mainName ? peaks[j] : peaks[i]).Xn.Delta;
                            // The main component is one minus the others, so each correlation with
                            // it is negative. Its size is that component's share of the main
                            // uncertainty, e.g. 0.02 / 0.05 gives -0.4.
                            R[i, j] = -nc / xm.Xn.Delta;
                        }
                        else
                        {
                            // Two components other than the main one are treated as uncorrelated.
                            R[i, j] = 0;
                        }
                    }
                }
            }

            // The matrix replaces any previous settings.Rxx, and CalcUncertaintyPhysicalParameters
            // indexes it by position in its component list.
            settings.Rxx = R;
        }
    }
}
