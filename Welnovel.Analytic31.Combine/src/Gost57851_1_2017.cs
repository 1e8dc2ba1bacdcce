/*
 * Builds the report section for a degassed-gas composition calculation. GetReportSection returns
 * an empty section when no chromatogram is selected; otherwise it runs CalculateAction inside
 * DistillationCommonFunctions.DistillationHandleError and passes any result to the report builder.
 * CalculateAction groups the chromatograms into one package (MakePackages), computes
 * repeatability, composition and group composition, adds sulfur for sulphide fractions, then
 * derives physical characteristics using an enthalpy read from the reference table. The static
 * fields _calcName and _isExtendedMode are shared across calls: GetReportSection must store
 * _calcName before CalculateAction reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Reference;
using Welnovel.Reference.Helpers;
using Welnovel.ReportHelper;

namespace Welnovel.Analytic31.Combine.Calculations
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;

    public class Gost57851_1_2017
    {
        public const string Id = "Gost57851_1_2017";
        /// <summary>
        /// Written into the default settings together with Id.
        /// </summary>
        public const int Version = 11;
        private const string Enthalpy = "Enthalpy";
        /// <summary>
        /// Set at the start of GetReportSection and read later by CalculateAction, so both see the
        /// name from the most recent report request.
        /// </summary>
        private static string _calcName;
        /// <summary>
        /// Passed to the report builder; no method here assigns it.
        /// </summary>
        private static bool _isExtendedMode;

        /// <summary>
        /// Default settings are active and enabled, with parameters taken from the config's
        /// defaults.
        /// </summary>
        public static CalculationSettings DefaultSettings() =>
            new CalculationSettings
            {
                Id = Id,
                Version = Version,
                IsActive = true,
                IsEnabled = true,
                Parameters = new ObservableCollection<Welnovel.Analytic31.Combine.Base.Parameter>(Gost57851_1_2017_Config.DefaultParameters())
            };

        public static ReportSection GetReportSection(CombineData data, CombineSettings settings, string calcName)
        {
            _calcName = calcName;

            var reportSection = new ReportSection
            {
                Id = Id,
                Name = CombineHelper.GetName(_calcName),
                IsNewPdfPage = CombineBase.IsNewPage(settings.Calculations, _calcName),
                SubSections = new List<ReportSubSection>()
            };

            // Если нет ни одного хроматограммы, показываем пустой отчет.
            if (data.Package.Chromatogram.Number == 0)
            {
                // With no chromatograms the section carries only the "not selected" message and no
                // calculation runs.
                return reportSection.ReturnEmptySection(Resources.NotSelectedChromatograms);
            }

            var config = new Gost57851_1_2017_Config(settings, Id, _calcName);

            // The object array is unpacked by position in CalculateAction, so its order
            // (chromatogram list, config, settings) must match the casts there.
            var reportResult = DistillationCommonFunctions.DistillationHandleError(
                reportSection,
                CalculateAction,
                new object[]
                {
                    data.Package.AllChromatograms.ToList(),
                    config,
                    settings
                });

            // A null result means no subsections are added and the section is returned as built so
            // far.
            if (reportResult == null)
            {
                return reportSection;
            }

            var reportBuilder = new Gost57851_1_2017_ReportBuilder(config, _isExtendedMode);

            var subSectionList = reportBuilder.MakeReportSubSections(_calcName, data, settings, reportResult);

            foreach (var subSection in subSectionList)
            {
                reportSection.AddSubSection(subSection);
            }

            return reportSection;
        }

        private static Gost57851_1_2017_Result CalculateAction(object[] args)
        {
            // Casts rely on the argument order set up in GetReportSection.
            var chromatograms = (List<Chromatogram>)args[0];
            var config = (Gost57851_1_2017_Config)args[1];
            var settings = (CombineSettings)args[2];

            var repeatability = new Gost57851_1_2017_Result();

            RepeatabilityCompositionDistillationPackage package;

            // MakePackages returns the warning list and sets the package to null when no
            // chromatogram has the expected type.
            repeatability.WarningMessages = MakePackages(chromatograms, config, out package);

            var components = DistillationCommonFunctions.GetDistillationComponents(settings, Id, _calcName, config.MeteringTemperature, config.CombustionTemperature);

            // Every reference component is switched to the AbsDG check before any uncertainty or
            // composition work.
            components.ForEach(c => c.ChangeIsAbsoluteToCheck(AbsoluteType.AbsDG));

            var expandedUncertaintyCalculator = new Gost57851_1_2017_ExpandedUncertaintyCalculator(components, config.MethaneType, config.MethanolType);

            repeatability.DegassingGas = CalculateDegassingGas(package, config, components, expandedUncertaintyCalculator);

            // The generic "check settings" warning is added only when no degassed-gas result
            // exists, no other warning explains why, and the package is either missing or not
            // empty.
            if (repeatability.DegassingGas == null
                && (package == null || package.Packages.Count() > 0)
                && !repeatability.WarningMessages.Any())
            {
                repeatability.WarningMessages.Add(Resources.DistillationErrorCheckSettings);
            }

            var reference = CombineHelper.GetReference(settings.Calculations, Id, _calcName);

            var enthalpyRows = reference.GetTable(Enthalpy);

            // Rows are matched on their first column against the combustion temperature in
            // round-trip format, so 25.0 is looked up as "25".
            var enthalpyRow = enthalpyRows.FirstOrDefault(e => e[0] == config.CombustionTemperature.ToString("R"));

            var enthalpy = enthalpyRow == null
                ? new DeltaValue
                {
                    Value = double.NaN,
                    Delta = double.NaN
                }
                : new DeltaValue
                {
                    Value = CombineBase.ToDoubleSafe(enthalpyRow[1], double.NaN),
                    Delta = CombineBase.ToDoubleSafe(enthalpyRow[2], double.NaN)
                };

            // Physical characteristics are filled in only when a group composition with fractions
            // exists; otherwise the result keeps them unset.
            CalculatePhysicalCharacteristics(repeatability, config, components, enthalpy);

            // The gas factor is replaced after all calculations, so the config handed to the
            // report builder carries the degassed-gas factor.
            config.GasFactor = config.GdGasFactor;

            return repeatability;
        }

        private static Gost57851_1_2017_CalculationResult CalculateDegassingGas(
            RepeatabilityCompositionDistillationPackage package,
            Gost57851_1_2017_Config config,
            ICollection<DistComponent> components,
            Gost57851_1_2017_ExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            if (package == null)
            {
                return null;
            }
            // A zero or negative bag volume is treated as 0, and the degassed-gas volume is set
            // equal to it before the composition is computed.
            double volumeUGC = package.TedlarPackageVolume > 0 ? package.TedlarPackageVolume : 0;
            double volumeGD = volumeUGC;
            package.DgVolume = volumeGD;
            var composition = CalculateComposition(package, config, components, expandedUncertaintyCalculator);

            if (composition == null)
            {
                return null;
            }

            // Composition is null when the repeatability step reported exceptions; in that case
            // sulfur is not calculated.
            if (composition.Composition != null)
            {
                var sulfur = CalculateSulfurConcentration(composition.Composition.Fractions, expandedUncertaintyCalculator);
                composition.Sulfur = sulfur;
            }

            return composition;
        }

        /// <summary>
        /// Only fractions classed as sulphides contribute. Each gives a sulfur value of
        /// 32.07·Xmol/M; for Xmol 0.5 and M 34.08 that is about 0.4705. Its term is
        /// sulfur·eu/Xmol·100; with eu 0.02 this is 0.4705·0.04·100 ≈ 1.882. Squared terms are
        /// summed, and the square root is scaled by 0.01, so one such fraction gives a delta of
        /// about 0.0188. A zero molar mass or zero Xmol contributes 0, and with no sulphides both
        /// value and delta are 0.
        /// </summary>
        private static DeltaValue CalculateSulfurConcentration(IEnumerable<Fraction> fractions, Gost57851_1_2017_ExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            double deltaSum = 0;

            double sulfurSum = 0;

            foreach (var fraction in fractions)
            {
                var dgType = expandedUncertaintyCalculator.GetDgType(fraction.Name);

                if (dgType == Gost57851_1FractionExpandedUncertaintyType.Sulphide)
                {
                    double sulfurConc = fraction.MolarMass == 0 ? 0 : (32.07 *  fraction.Xmol) / fraction.MolarMass;

                    sulfurSum += sulfurConc;

                    double eu = expandedUncertaintyCalculator.CalcExpandedUncertainty(fraction.Xmol, dgType);

                    double value = fraction.Xmol == 0 ? 0 : sulfurConc * eu / fraction.Xmol * 100;

                    deltaSum += Math.Pow(value, 2);
                }
            }

            // The 0.01 factor undoes the ×100 applied to each term, leaving the root-sum-square of
            // the absolute uncertainties.
            deltaSum = 0.01 * Math.Sqrt(deltaSum);

            return new DeltaValue { Value = sulfurSum, Delta = deltaSum };
        }

        private static void CalculatePhysicalCharacteristics(Gost57851_1_2017_Result result, Gost57851_1_2017_Config config, IEnumerable<DistComponent> refComponents, DeltaValue enthalpy)
        {
            if (result.DegassingGas == null
                || result.DegassingGas.GroupComposition == null
                || result.DegassingGas.GroupComposition.Fractions == null)
            {
                return;
            }

            var gostComponents = new List<Gost31369Component>();

            // The group composition, not the detailed one, feeds the physical parameter
            // calculation.
            foreach (var fraction in result.DegassingGas.GroupComposition.Fractions)
            {
                var component = new Gost31369Component
                {
                    Name = fraction.Name,
                    X = fraction.Xmol / 100,
                    M = fraction.MolarMass,
                };

                var name = fraction.Name.ToSynonym();

                // A reference component matches by its main name or any of its alternative names,
                // compared after synonym normalisation. An unmatched fraction keeps default S, S0,
                // Hcg and B.
                var refComponent = refComponents.FirstOrDefault(c => c.Name.ToSynonym() == name || c.Names.Any(n => n.ToSynonym() == name));

                if (refComponent != null)
                {
                    component.S = refComponent.S;
                    component.S0 = refComponent.S0;
                    component.Hcg = refComponent.Hcg;
                    component.B = refComponent.FormulaHn;
                }

                gostComponents.Add(component);
            }

            var gostSettings = new Gost31369Settings()
            {
                CombustionTemperature = config.CombustionTemperature,
                MeteringTemperature = config.MeteringTemperature,
                Pressure = config.StandardPressure,
                Enthalpy = enthalpy,
                Zair = Gost31369_2021.GetZair(config.MeteringTemperature)
            };

            var gostParams = Gost31369_2021ex.CalcPhysicalParameters(gostComponents, gostSettings);

            // Results are stored only when exactly two sets come back: ideal first, real second.
            if (gostParams.Length == 2)
            {
                result.PhysicalCharacteristicsIdeal = gostParams[0];

                result.PhysicalCharacteristicsReal = gostParams[1];
            }
        }

        /// <summary>
        /// The composition is computed only when repeatability produced no exception messages.
        /// Otherwise the result still carries the repeatability, with null compositions so the
        /// errors can be reported. A null detailed composition makes the whole result null.
        /// </summary>
        private static Gost57851_1_2017_CalculationResult CalculateComposition(RepeatabilityCompositionDistillationPackage package, Gost57851_1_2017_Config config, ICollection<DistComponent> components, IExpandedUncertaintyCalculator expandedUncertaintyCalculator)
        {
            var calculator = new RepeatabilityDistillationCalculator(components, expandedUncertaintyCalculator, config);

            var repeatability = calculator.CalculateRepeatabilityDistillation(package, true, config.CheckNormChannel, config.UgcVolume);

            CompositionResult composition = null;
            CompositionResult groupComposition = null;

            // When methane is taken by difference, the flag is passed to both composition
            // calculations.
            var methaneByDif = config.MethaneType == DistillationMethane.ByDifferenсe;

            if (repeatability.ExceptionMessages.Count == 0)
            {
                var fractionData = repeatability.AverageTables.GetFractions();

                var compCalculator = new CompositionCalculator(config, expandedUncertaintyCalculator);

                composition = compCalculator.CalcComposition(fractionData, true, package.DcMass, package.DgVolume, methaneByDif);

                if (composition == null)
                {
                    return null;
                }

                var gFractionData = repeatability.GroupAverageTables.GetFractions();

                // The group composition uses the group averages with the same mass, volume and
                // methane settings as the detailed composition.
                groupComposition = compCalculator.CalcComposition(gFractionData, true, package.DcMass, package.DgVolume, methaneByDif);

                if (composition.CPlusFraction != null)
                {
                    // Sort data is defined only when the composition has a C-plus fraction.
                    calculator.DefineSortData(composition.CPlusFraction);
                }
            }

            return new Gost57851_1_2017_CalculationResult()
            {
                Repeatability = repeatability,
                Composition = composition,
                GroupComposition = groupComposition
            };
        }

        /// <summary>
        /// Chromatograms with no type id or with "None" get a per-chromatogram warning and are
        /// skipped. Those of the separated-gas type go into the package, and any other type gets a
        /// mismatch message.
        /// </summary>
        private static List<string> MakePackages(IEnumerable<Chromatogram> chromatograms, Gost57851_1_2017_Config config, out RepeatabilityCompositionDistillationPackage package)
        {
            var errorPackages = new List<Chromatogram>();
            var exceptionList = new List<string>();
            var cTypeErrorMessages = new List<string>();

            foreach (var chromatogram in chromatograms)
            {
                if (chromatogram.CalcType.Id == null
                    || chromatogram.CalcType.Id == @"None")
                {
                    var message = string.Format(Resources.DistillationWarningNotSetExtType, chromatogram.Number);

                    cTypeErrorMessages.Add(message);

                    continue;
                }

                if (chromatogram.CalcType.Id == "SimDisSeparatedGas")
                {
                    errorPackages.Add(chromatogram);
                }
                else
                {
                    var message = String.Format(Resources.DistillationNotMatchExtendedType, chromatogram.Number);

                    exceptionList.Add(message);
                }
            }

            // Inserting the info line at index 0 and then the type warnings at index 0 yields the
            // order: type warnings, info line, mismatch messages.
            if (cTypeErrorMessages.Count() > 0)
            {
                exceptionList.Insert(0, Resources.DistillationSetExtTypeInfo);

                exceptionList.InsertRange(0, cTypeErrorMessages);
            }

            package = errorPackages.Count > 0
                ? new RepeatabilityCompositionDistillationPackage(
                    config.DgNormDetectorId,
                    errorPackages,
                    false,
                    "",
                    false)
                : null;

            return exceptionList;
        }
    }
}
