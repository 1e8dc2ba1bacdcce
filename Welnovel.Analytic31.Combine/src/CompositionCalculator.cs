/*
 * Converts the averaged chromatographic concentrations of one sample into mole and mass percent,
 * masses, mole counts and absolute errors, plus optional C+ group fractions. CalcComposition runs
 * in a fixed order: normalise concentrations by the response-factor mode, convert between mole and
 * mass according to the calibration units, compute errors, then build groups from the finished
 * fractions. The steps must stay in this order, because each reads values written by the one
 * before it. The C+ groups are built from fractions whose errors are already set, and
 * CompositionResult carries everything out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class CompositionResult : ICompositionResult
    {
        public Fraction[] Fractions { get; set; }

        public double Density { get; set; }
        public double GasFactor { get; set; }
        public double Mass { get; set; }
        public double MolarMass { get; set; }
        public double DgVolume { get; set; }

        public IFraction CPlusFraction { get; set; }
        /// <summary>
        /// This second group can start from a different carbon number. AverageCompositionCalculator
        /// reads it to build the merged C+ group.
        /// </summary>
        public IFraction UgcCPlusFraction { get; set; }


        IEnumerable<IFraction> ICompositionResult.Fractions => Fractions;
    }

    public class CompositionCalculator
    {
        private readonly ICompositionCalculatorConfig _config;
        private readonly IAbsoluteErrorCalculator _absErrorCalculator;

        public CompositionCalculator(ICompositionCalculatorConfig conf,
            IAbsoluteErrorCalculator absoluteErrorCalculator)
        {
            _config = conf;
            _absErrorCalculator = absoluteErrorCalculator;
        }

        /// <summary>
        /// Returns null when there is no fraction data. dcMass is stored as the result Mass and is
        /// also the divisor for the gas factor. isDg selects the density and gas-factor path under
        /// mole calibration.
        /// </summary>
        public CompositionResult CalcComposition(IEnumerable<ICompositionCalculatorFractionData> compositionFractionData, bool isDg, double dcMass, double dgVolume = 0, bool methaneByDifference = false)
        {
            DistillationResponseFactor responseFactor = _config.ResponseFactor;
            DistillationCalibrationUnits calibrationUnits = _config.CalibrationUnits;

            double gasFactor = _config.GasFactor;

            var result = new CompositionResult();

            var fractions = compositionFractionData
                .Select(f => new Fraction(f.Name, f.Concentration, f.AbsConcentration, f.MolarMass)
                {
                    SortData = f.SortData
                }).ToList();

            if (!fractions.Any())
                return null;


            double totalVs = fractions.Sum(fraction => fraction.AvgConcentration);

            // In relative mode AvgAbsConcentration is a fixed part, and the rest of 100 is shared
            // in proportion to (concentration − absolute part). Example: (30, 10) and (50, 0) give
            // a divisor of 70 and a remainder of 90. The first fraction gets 90·20/70 + 10 ≈ 35.71
            // and the second 90·50/70 ≈ 64.29.
            if (responseFactor == DistillationResponseFactor.Relative)
            {
                double averageVsSum = fractions.Sum(fraction => fraction.AvgAbsConcentration);
                double totalDivisor = totalVs - averageVsSum;
                bool divisorIsNull = totalDivisor == 0;

                foreach (Fraction fraction in fractions)
                    fraction.Wmass
                        = fraction.Xmol = divisorIsNull
                            ? fraction.AvgAbsConcentration
                            : (100 - averageVsSum) * (fraction.AvgConcentration - fraction.AvgAbsConcentration) /
                              totalDivisor + fraction.AvgAbsConcentration;
            }
            else if (methaneByDifference)
            {
                // Non-methane fractions keep their raw concentration, and the first methane
                // fraction gets the remainder. For example, if the others sum to 12.5, methane
                // gets 87.5. Any further methane fractions keep 0.
                double wmassSum = 0;

                foreach (Fraction f in fractions)
                {
                    if (!f.SortData.IsMethane)
                    {
                        f.Wmass = f.Xmol = f.AvgConcentration;
                        wmassSum += f.AvgConcentration;
                    }
                }

                var methaneFraction = fractions.FirstOrDefault(fr => fr.SortData.IsMethane);
                if (methaneFraction != null)
                    methaneFraction.Wmass = methaneFraction.Xmol = (100 - wmassSum);
            }

            else
            {
                // Normalises the values to 100: a concentration of 20 out of a total of 80 becomes
                // 25.
                foreach (Fraction fraction in fractions)
                    fraction.Wmass
                        = fraction.Xmol = 100 * fraction.AvgConcentration / totalVs;
            }


            double distMolarMass = 0;
            // Density stays NaN unless mole calibration is used with a gas sample.
            double density = double.NaN;

            // Under mass calibration the percentages are mass percent. Mass is 10 × Wmass, and
            // Xmol is recomputed as each fraction's share of the total mole count, which is what
            // massSum accumulates. A zero molar mass gives a mole count of 0.
            if (calibrationUnits == DistillationCalibrationUnits.Mass)
            {
                double massSum = 0;
                foreach (Fraction fraction in fractions)
                {
                    fraction.Mass = fraction.Wmass * 10;
                    fraction.MolCount = fraction.MolarMass == 0 ? 0 : fraction.Mass / fraction.MolarMass;
                    massSum += fraction.MolCount;
                }

                foreach (Fraction fraction in fractions)
                {
                    fraction.Xmol = fraction.MolCount / massSum * 100;
                    distMolarMass += fraction.MolarMass == 0 ? 0 : fraction.Wmass / fraction.MolarMass;
                }

                distMolarMass = 100 / distMolarMass;
            }
            else
            {
                double mass = fractions.Sum(fraction => fraction.Xmol * fraction.MolarMass);

                if (isDg)
                {
                    density = mass / 2404;

                    // When enabled, the configured gas factor is replaced by density × dgVolume /
                    // dcMass, and by 0 when dcMass is zero.
                    if (_config.CalculateGdGasFactor)
                    {
                        double abm = density * dgVolume;  // массовый расход ДГ
                        gasFactor = dcMass == 0 ? 0 : abm / dcMass;
                    }
                }

                foreach (Fraction fraction in fractions)
                {
                    double abw = fraction.Xmol * fraction.MolarMass;
                    fraction.Wmass = 100 * abw / mass;
                    // A gas factor of 0 makes every Mass and MolCount 0.
                    fraction.Mass = fraction.Wmass * gasFactor * 10;
                    fraction.MolCount = fraction.MolarMass == 0 ? 0 : fraction.Mass / fraction.MolarMass;
                }

                distMolarMass = mass / 100;
            }

            // Collects the squared mole errors of the non-methane fractions. These are used only
            // when methane is computed by difference.
            double methaneError = 0;
            foreach (Fraction fraction in fractions)
            {
                if (!methaneByDifference || !fraction.SortData.IsMethane)
                {
                    double xmolError = _absErrorCalculator.CalcXAbsoluteError(fraction);
                    fraction.XMolAbsoluteError = xmolError;
                    methaneError += fraction.XMolAbsoluteError * fraction.XMolAbsoluteError;

                    double wmassError = _absErrorCalculator.CalcWAbsoluteError(fraction);
                    fraction.XMassAbsoluteError = wmassError;
                }
            }

            if (methaneByDifference)
            {
                var methaneFraction = fractions.FirstOrDefault(fr => fr.SortData.IsMethane);
                if (methaneFraction != null)
                {
                    // Methane is derived from the other fractions, so its error is their root sum
                    // of squares; for example, 0.3 and 0.4 give 0.5. Its mass error keeps the same
                    // relative size as its mole error.
                    methaneFraction.XMolAbsoluteError = Math.Sqrt(methaneError);
                    methaneFraction.XMassAbsoluteError = methaneFraction.Wmass * methaneFraction.XMolAbsoluteError / methaneFraction.Xmol;
                }
            }

            // Grouped fractions stay in Fractions. The report removes them when it shows the
            // group.
            Fraction cPlusFraction = null;
            if (_config.NeedCPlusGroup)
                cPlusFraction = CalcCPlusFraction(fractions, _config.GroupIntoCPlusStartFrom);

            Fraction ugcCPlusFraction = null;
            if (_config.UgcNeedCPlusGroup)
                ugcCPlusFraction = CalcCPlusFraction(fractions, _config.UgcCPlusGroupStartingFrom);

            result.Fractions = fractions.ToArray();

            result.Mass = dcMass;
            result.Density = density;
            result.GasFactor = gasFactor;
            result.MolarMass = distMolarMass;
            result.DgVolume = dgVolume;

            result.CPlusFraction = cPlusFraction;
            result.UgcCPlusFraction = ugcCPlusFraction;

            return result;
        }


        /// <summary>
        /// Keeps only the fractions that IsEnterToCPlusFraction accepts and sums their
        /// concentrations, percentages, masses and mole counts. The molar mass is weighted by
        /// AvgConcentration according to the calibration units, with NaN becoming 0. The group's
        /// errors are computed from these summed values.
        /// </summary>
        private Fraction CalcCPlusFraction(IEnumerable<IFraction> fractions, int cPlusStartFrom)
        {
            double xmolFractionsSum = 0;
            double wmassFractions = 0;
            double vs = 0;
            double dm = 0;
            double ml = 0;
            double mass = 0;
            double molCount = 0;


            fractions = fractions.Where(fraction => fraction.IsEnterToCPlusFraction(cPlusStartFrom));

            double molarMass = DistillationCommonFunctions.WeightedAverageByUnits(
                fractions.Select(f => Tuple.Create(f.MolarMass, f.AvgConcentration)),
                _config.CalibrationUnits
            ).Item1;


            foreach (IFraction fraction in fractions)
            {
                vs += fraction.AvgConcentration;
                dm += fraction.AvgAbsConcentration;
                xmolFractionsSum += fraction.Xmol;
                wmassFractions += fraction.Wmass;
                mass += fraction.Mass;
                molCount += fraction.MolCount;
            }

            ml = double.IsNaN(molarMass) ? 0 : molarMass;

            var groupFraction = new Fraction(DistillationCommonFunctions.MakeNameByCn(cPlusStartFrom, true), vs, dm, ml)
            {
                Xmol = xmolFractionsSum,
                Wmass = wmassFractions,
                Mass = mass,
                MolCount = molCount
            };

            groupFraction.XMolAbsoluteError = _absErrorCalculator.CalcXAbsoluteError(groupFraction);
            groupFraction.XMassAbsoluteError = _absErrorCalculator.CalcWAbsoluteError(groupFraction);

            return groupFraction;
        }
    }
}
